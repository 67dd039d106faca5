using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Class that transforms a click or tap to a calculated SVO voxel center
/// </summary>
public class RaycastVoxelTrigger : MonoBehaviour
{
    public SvoFilter target;

    [Header("Hit events")]
    /// <summary>Event that is raised when the ray hit a voxel (the GridPosition hit).</summary>
    public Vec3iEvent onHitVoxel = new Vec3iEvent();
    /// <summary>Event that is raised when the ray hit a voxel (the position in world space).</summary>
    public Vector3Event onHitPoint = new Vector3Event();

    [Header("No hit events")]
    /// <summary>Event that is raised when the ray doesn't hit anything.</summary>
    public UnityEvent onDoesntHit = new UnityEvent();

    public void Raycast(PointerEventData evt)
    {
        // When no ray can be derived from the pointer, this counts as a miss.
        if (RenderPanelRaycasterUtils.TryGetRay(evt, out var ray))
        {
            Raycast(ray);
        }
        else
        {
            onDoesntHit.Invoke();
        }
    }

    public void Raycast(Ray ray)
    {
        SparseVoxelOctree svo = target != null ? target.SharedSvo : null;
        if (svo != null)
        {
            Transform tranform = target.transform;
            // Only the first voxel along the ray is used, at full depth and with no distance
            // limit.
            var iterator = new SvoVoxelsRaycast(tranform, svo, ray, float.PositiveInfinity, svo.MaxDepth).GetEnumerator();
            if (iterator.MoveNext())
            {
                vec3i gridPos = iterator.Current;
                onHitVoxel.Invoke(gridPos);
                // The grid position is passed through the same voxel-to-world mapping that
                // FollowVoxel uses, so both place things consistently.
                onHitPoint.Invoke(TransformUtils.TransformPoint(SvoUtility.GetVoxelsToWorldSpaceTransformMatrix(svo, tranform), (Vector3)gridPos));
                return;
            }
        }
        onDoesntHit.Invoke();
    }
}
