using UnityEngine;

// Define the 'mode' of the 'Lock' function, that is to say if we lock the position in local or world space.
public class LockablePosition : MonoBehaviour
{
    public enum LockMode
    {
        DontLock,
        LockLocalPosition,
        LockWorldPosition
    }

    /// <summary>
    /// Selects whether the position is left free, or held in local or in world space.
    /// </summary>
    [SerializeField] LockMode mode = LockMode.DontLock; // define wheter the lock system is enabled, and if so, wheter the position is locked in local or world space
    Transform t;
    /// <summary>
    /// Only meaningful while mode is a lock mode. It is refreshed whenever the mode changes and on
    /// enable.
    /// </summary>
    Vector3 lockedPosition; // cache the locked position

    public LockMode Mode
    {
        get { return mode; }
        set
        {
            if (value != mode)
            {
                mode = value;
                // Re-captures the position at the moment the mode is switched, so locking freezes
                // the object where it currently is.
                UpdateLockedPosition();
            }
        }
    }

    // enables the lock system, but do not lock the position
    public void DontLock()
    {
        Mode = LockMode.DontLock;
    }

    // locks the position in the local space of the game object
    public void LockLocalPosition()
    {
        Mode = LockMode.LockLocalPosition;
    }

    // locks the position in the world space
    public void LockWorldPosition()
    {
        Mode = LockMode.LockWorldPosition;
    }

    // update the 'lockedPosition' variable value to coincide with the current position, in the space the position is locked in
    void UpdateLockedPosition()
    {
        switch (mode)
        {
            case LockMode.LockLocalPosition:
                lockedPosition = t.localPosition;
                break;
            case LockMode.LockWorldPosition:
                lockedPosition = t.position;
                break;
            default:
                break;
        }
    }

    void Awake()
    {
        t = transform;
    }

    void OnEnable()
    {
        // Re-captures on enable, so movement made while disabled becomes the new locked position.
        UpdateLockedPosition();
    }

    /// <summary>
    /// Runs in LateUpdate, so it overrides any position changes made in Update that frame.
    /// </summary>
    void LateUpdate()
    {
        switch (mode)
        {
            case LockMode.LockLocalPosition:
                t.localPosition = lockedPosition;
                break;
            case LockMode.LockWorldPosition:
                t.position = lockedPosition;
                break;
            default:
                break;
        }
    }
}
