/*
 * Moves this object over the screen projection of a target Transform as seen through a
 * RenderPanel. The panel used is the assigned one, or else one found above this object, or else
 * one found above the targets of FollowRectTransform components in the parent chain. The panel is
 * looked up again whenever it is assigned, the object is enabled or validated, or the parent
 * changes. The position is updated every frame and whenever the target or panel is set.
 */
using UnityEngine;

public class FollowTransformProjectedPosition : MonoBehaviour {

    [Header("Followed target")]
    [SerializeField]
    private Transform target = null;

    [Header("Render Panel (set none to use parent)")]
    [SerializeField]
    private RenderPanel renderPanel = null;

    private Transform _transform;

    private RenderPanel usedRenderPanel;
    public Transform Target {
        get { return target; }
        set { 
            target = value; 
            UpdatePosition(); 
        }
    }

    public RenderPanel RenderPanel {
        get { return renderPanel; }
        set { 
            renderPanel = value;
            UpdateRenderPanel();
        }
    }

    public RenderPanel UsedRenderPanel => usedRenderPanel;

    public void SetNullTarget() {
        Target = null;
    }

    public void UpdateRenderPanel() {
        if(renderPanel != null) {
            usedRenderPanel = renderPanel;
        }else {
            SearchParentRenderPanel();
        }

        UpdatePosition();
    }

    private void Awake() {
        _transform = transform;
    }

    private void OnValidate() {
        _transform = transform;

        UpdateRenderPanel();
    }

    private void OnEnable() {
        UpdateRenderPanel();
    }

    private void Start() {
        UpdateRenderPanel();
    }

    private void OnTransformParentChanged() {
        UpdateRenderPanel();
    }

    private void Update() {
        UpdatePosition();
    }

    private void UpdatePosition() {
        // Until both a panel and a target are known, the object keeps its last position.
        if(usedRenderPanel == null || target == null) {
            return;
        }

        Vector2 screenPosition = usedRenderPanel.WorldToScreenPoint(target.position);
        Vector2 localPosition;

        // The panel projects the point to the screen, maps it into its local rect and back to
        // world space; if the mapping fails, the position stays unchanged.
        if(usedRenderPanel.ScreenPointToLocalPointInRectangle(screenPosition, out localPosition)) {
            _transform.position =  usedRenderPanel.transform.TransformPoint((Vector3)localPosition);
        }
    }

    private void SearchParentRenderPanel() {
        RenderPanel foundRenderPanel = null;
        _transform = transform;
        // search in the parent
        if(_transform.parent != null) {
            foundRenderPanel = _transform.parent.GetComponentInParent<RenderPanel>();

            if(foundRenderPanel == null) {
                // search in parents from follow rect transform
                FollowRectTransform followRectTransform = _transform.parent.GetComponentInParent<FollowRectTransform>();

                // Each step jumps into a FollowRectTransform target's hierarchy and stops at the
                // first RenderPanel found there, or when no further FollowRectTransform or target
                // exists.
                while(followRectTransform != null && followRectTransform.Target != null) {
                    foundRenderPanel = followRectTransform.Target.GetComponentInParent<RenderPanel>();

                    followRectTransform = foundRenderPanel != null ? null : followRectTransform.Target.GetComponentInParent<FollowRectTransform>();
                }
            }
        }

        // If nothing is found, the previously used panel is kept rather than cleared.
        if(foundRenderPanel != null) {
            usedRenderPanel = foundRenderPanel;
        }
    }
}
