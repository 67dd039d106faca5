/*
 * Lets the pointer edit a VoxelsPath on the surface of a voxel octree. A press picks the nearest
 * point within grabRadius, or else inserts a new point on the nearest segment or at the end.
 * Dragging moves the selected point to the voxel under the pointer, and the Delete or Cancel
 * buttons remove or revert it in Update. OnPointerDown sets the dragging, newPoint and
 * initialPosition state that OnDrag and Update then read. Selection changes are announced through
 * onSelectedIndexChange.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SurfaceVoxelsPathEditor : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    #region Parameters

    [Header("Target")]
    public SvoFilter svoFilter;

    public VoxelsPath path;

    private bool dragging;

    private bool newPoint;

    [Header("Parameters")]
    [SerializeField]
    private float grabRadius = 0.5f;

    public string cancelInputAxis = "Cancel";
    public string deleteInputAxis = "Delete";


    public SparseVoxelOctree Svo
    {
        get { return svoFilter != null ? svoFilter.SharedSvo : null; }
    }

    public float GrabRadius
    {
        get
        {
            return grabRadius;
        }
        set
        {
            // Negative radii clamp to 0, and the event fires only on a real change.
            if (value < 0f)
                value = 0;
            if (value != grabRadius)
            {
                grabRadius = value;
                onGrabRadiusChange.Invoke(value);
            }
        }
    }

    #endregion

    #region Events

    [Header("Events")]
    public FloatEvent onGrabRadiusChange = new FloatEvent();

    #endregion

    private int selectedIndex = -1;

    public int SelectedIndex
    {
        get { return selectedIndex; }
        private set
        {
            if (value != selectedIndex)
            {
                selectedIndex = value;
                onSelectedIndexChange.Invoke(value);
            }
        }
    }

    public IntEvent onSelectedIndexChange = new IntEvent();

    #region MonoBehaviour functions

    private void OnValidate()
    {
        // Raises the current radius again so listeners follow inspector edits.
        onGrabRadiusChange.Invoke(grabRadius);
    }

    #endregion

    #region Eventsystems functions

    /// <summary>
    /// Where a grabbed existing point was before the press; Cancel puts it back there.
    /// </summary>
    private vec3i initialPosition = default(vec3i);
    public void OnPointerDown(PointerEventData evt)
    {
        if (path == null)
            return;
        dragging = false;
        newPoint = false;
        vec3i hit;
        if (Raycast(evt, out hit))
        {
            var svo = Svo;
            var svoXform = svoFilter.transform;

            // We use world-space to get relative scales and distances
            var voxelsToWorldSpace = SvoUtility.GetVoxelsToWorldSpaceTransformMatrix(svo, svoXform);
            // Distances are compared in world space, so grabRadius is in world units whatever the
            // octree's scale.
            Vector3 hitWorld = TransformUtils.TransformPoint(voxelsToWorldSpace, hit);
            // Find closest path point
            int pointIdxClose = -1;
            // Starts at the squared grab radius, so only points closer than grabRadius can win; a
            // radius of 0.5 gives a limit of 0.25.
            float distMinSqr = grabRadius * grabRadius;
            int pointCount = path.PointCount;
            for (int i = 0; i < pointCount; i++)
            {
                Vector3 pointWorld = TransformUtils.TransformPoint(voxelsToWorldSpace, path.GetPoint(i));
                var distSqr = (pointWorld - hitWorld).sqrMagnitude;
                if (distSqr < distMinSqr)
                {
                    pointIdxClose = i;
                    distMinSqr = distSqr;
                }
            }
            if (pointIdxClose >= 0)
            {
                // Select & drag existing point
                SelectedIndex = pointIdxClose;
                initialPosition = path.GetPoint(pointIdxClose);
                // The grabbed point jumps to the hit voxel at once, before any drag.
                path.SetPoint(pointIdxClose, hit);
            }
            else
            {
                // Search for an spline for close enough to insert a new point
                int splineIdxClose = pointCount;
                // Without a close segment the index stays at pointCount, which appends the new
                // point to the end.
                if (pointCount >= 2)
                {
                    Vector3 p0 = TransformUtils.TransformPoint(voxelsToWorldSpace, path.GetPoint(0));
                    for (int i = 1; i < pointCount; i++)
                    {
                        Vector3 p1 = TransformUtils.TransformPoint(voxelsToWorldSpace, path.GetPoint(i));
                        Vector3 dp = p1 - p0;
                        Vector3 dpn = dp.normalized;
                        Vector3 h = hitWorld - p0;
                        float dot = Vector3.Dot(h, dpn);
                        // Only hits whose projection falls within the segment count, and the part
                        // of h left after removing that projection is the distance. For points
                        // (0,0,0) and (2,0,0), a hit at (1,0.3,0) and a radius of 0.5, no point is
                        // within 0.5. Then dot is 1, h becomes (0,0.3,0), and 0.09 < 0.25, so the
                        // new point goes in at index 1.
                        if (dot >= 0 && dot <= dp.magnitude)
                        {
                            h -= dot * dpn;
                            float distSqrToSpline = h.sqrMagnitude;
                            if (distSqrToSpline < distMinSqr)
                            {
                                splineIdxClose = i;
                                distMinSqr = distSqrToSpline;
                            }
                        }
                        p0 = p1;
                    }
                }
                // Inserting at i places the new point between points i-1 and i.
                path.InsertPoint(splineIdxClose, hit);
                SelectedIndex = splineIdxClose;
                newPoint = true;
            }
            dragging = true;
        }
        else
        {
            // A press that misses the voxels clears the selection.
            SelectedIndex = -1;
        }
    }
    public void OnPointerUp(PointerEventData evt)
    {
        dragging = false;
    }
    public void OnDrag(PointerEventData evt)
    {
        if (dragging && selectedIndex >= 0)
        {
            vec3i hit;
            if (Raycast(evt, out hit))
            {
                // Each drag step that hits a voxel moves the point through SetPoint, which raises
                // the path's onChange every time.
                path.SetPoint(selectedIndex, hit);
            }
        }
    }
    private void Update()
    {
        if (selectedIndex >= 0)
        {
            // Delete always removes the selected point. Cancel removes it only if this press
            // inserted it; otherwise it restores initialPosition and keeps the point selected.
            // newPoint and initialPosition are reset only on the next press, so Cancel still works
            // after the pointer is released.
            if (Input.GetButtonDown(deleteInputAxis))
            {
                path.RemovePoint(selectedIndex);
                SelectedIndex = -1;
                dragging = false;
            }
            else if (Input.GetButtonDown(cancelInputAxis))
            {
                if (newPoint)
                {
                    path.RemovePoint(selectedIndex);
                    SelectedIndex = -1;
                    dragging = false;
                }
                else
                {
                    path.SetPoint(selectedIndex, initialPosition);
                    dragging = false;
                }
            }
        }
    }

    #endregion

    #region Private functions

    private bool Raycast(PointerEventData evt, out vec3i hit)
    {
        hit = default(vec3i);
        var svo = Svo;
        if (svo == null)
            return false;
        Ray ray;
        if (!RenderPanelRaycasterUtils.TryGetRay(evt, out ray))
            return false;
        var svoXform = svoFilter.transform;
        // Casts an unbounded ray down to the octree's maximum depth and takes the first voxel the
        // raycast yields. hit stays default when there is no octree, no ray or no voxel.
        var raycast = new SvoVoxelsRaycast(svoXform, svo, ray, Mathf.Infinity, svo.MaxDepth);
        foreach (var voxel in raycast)
        {
            hit = voxel;
            return true;
        }
        return false;
    }

    #endregion
}
