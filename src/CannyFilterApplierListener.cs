/*
 * Relays the change events of one CannyFilterApplier through its own events, so other objects can
 * bind to this proxy while its target is swapped at runtime. Enabling subscribes to the target and
 * immediately replays the target's current values. Disabling or retargeting first unsubscribes
 * from whichever applier was last registered.
 */
using UnityEngine;
using UnityEngine.Events;

public class CannyFilterApplierListener : MonoBehaviour
{
    #region Target
    [Header("Target")]

    [SerializeField]
    private CannyFilterApplier target;

    /// <summary>
    /// The applier the handlers are actually attached to. It can differ from target after an
    /// inspector edit, and it is what StopListening detaches from.
    /// </summary>
    private CannyFilterApplier registeredTarget;
    #endregion

    #region Events
    [Header("Events")]
    public SpriteEvent onSourceChanged = new SpriteEvent();
    public SpriteEvent onResultChanged = new SpriteEvent();
    public IntEvent onLowerThresholdChanged = new IntEvent();
    public IntEvent onUpperThresholdChanged = new IntEvent();
    public BoolEvent onAutoApplyChanged = new BoolEvent();
    #endregion

    #region Accessors
    public CannyFilterApplier Target
    {
        get => target;
        set
        {
            if (value == target) { return; }
            target = value;
            // While inactive, the new target is only stored; OnEnable subscribes to it later.
            if (isActiveAndEnabled) { StartListening(); }
        }
    }
    #endregion

    #region Functions

    private void OnValidate()
    {

    }

    private void OnEnable()
    {
        StartListening();
    }

    private void OnDisable()
    {
        StopListening();
    }

    private void StartListening()
    {
        // Detaching first keeps handlers from being added twice to the same applier and removes
        // them from a previous target.
        StopListening();

        if (target != null)
        {
            target.onSourceChanged.AddListener(OnSourceChanged);
            target.onResultChanged.AddListener(OnResultChanged);
            target.onLowerThresholdChanged.AddListener(OnLowerThresholdChanged);
            target.onUpperThresholdChanged.AddListener(OnUpperThresholdChanged);
            target.onAutoApplyChanged.AddListener(OnAutoApplyChanged);
            registeredTarget = target;

            // Replaying the current state lets downstream listeners initialize without waiting for
            // the next change.
            OnSourceChanged(target.Source);
            OnResultChanged(target.Result);
            OnLowerThresholdChanged(target.LowerThreshold);
            OnUpperThresholdChanged(target.UpperThreshold);
            OnAutoApplyChanged(target.AutoApply);
        }
    }

    private void StopListening()
    {
        if (registeredTarget != null)
        {
            registeredTarget.onSourceChanged.RemoveListener(OnSourceChanged);
            registeredTarget.onResultChanged.RemoveListener(OnResultChanged);
            registeredTarget.onLowerThresholdChanged.RemoveListener(OnLowerThresholdChanged);
            registeredTarget.onUpperThresholdChanged.RemoveListener(OnUpperThresholdChanged);
            registeredTarget.onAutoApplyChanged.RemoveListener(OnAutoApplyChanged);
            registeredTarget = null;
        }
    }

    public void OnSourceChanged(Sprite source)
    {
        onSourceChanged.Invoke(source);
    }

    public void OnResultChanged(Sprite result)
    {
        onResultChanged.Invoke(result);
    }

    public void OnLowerThresholdChanged(int lowerThreshold)
    {
        onLowerThresholdChanged.Invoke(lowerThreshold);
    }

    public void OnUpperThresholdChanged(int upperThreshold)
    {
        onUpperThresholdChanged.Invoke(upperThreshold);
    }

    public void OnAutoApplyChanged(bool autoAppy)
    {
        onAutoApplyChanged.Invoke(autoAppy);
    }
    #endregion
}
