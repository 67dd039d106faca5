/*
 * Keeps a FollowVoxel component on the voxel stored at one index of a VoxelsPath, and reads that
 * voxel again whenever the path raises onChange, the index changes or the component is enabled.
 * Each time it reads the voxel, it raises onFollowPoint with it, or onFollowNone when there is no
 * valid point. The path actually subscribed to is kept in listenedPath, so disabling unhooks that
 * path even if the public path field was changed in between.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(FollowVoxel))]
public class FollowVoxelsPathPoint : MonoBehaviour
{
    #region Parameters

    [Header("Target")]
    public VoxelsPath path;

    [NonSerialized]
    private VoxelsPath listenedPath;

    [SerializeField]
    private int pointIndex = -1;

    #endregion

    #region Properties

    public int PointIndex
    {
        get { return pointIndex; }
        set
        {
            // Assigning the same index does nothing. A new index reads the path at once, even
            // while the component is disabled.
            if (value != pointIndex)
            {
                pointIndex = value;
                Refresh();
            }
        }
    }

    #endregion

    #region Events

    [Header("Events")]
    public Vec3iEvent onFollowPoint = new Vec3iEvent();
    public UnityEngine.Events.UnityEvent onFollowNone = new UnityEngine.Events.UnityEvent();

    #endregion

    #region MonoBehaviour functions

    private void OnValidate()
    {
        // Only subscribes again in play mode on an active component, so inspector edits to path or
        // index take effect immediately.
        if (isActiveAndEnabled && Application.isPlaying)
            StartListening();
    }

    private void OnEnable()
    {
        StartListening();
    }

    private void OnDisable()
    {
        StopListening();
    }

    #endregion

    #region Private functions

    private void StartListening()
    {
        StartListeningPath(path);
        Refresh();
    }

    private void StopListening()
    {
        StopListeningPath();
    }

    private void StartListeningPath(VoxelsPath path)
    {
        // Dropping the previous subscription first keeps repeated calls from adding OnPathChanged
        // twice.
        StopListeningPath();
        if (path != null)
        {
            path.onChange.AddListener(OnPathChanged);
            listenedPath = path;
        }
    }

    private void StopListeningPath()
    {
        if (listenedPath != null)
        {
            listenedPath.onChange.RemoveListener(OnPathChanged);
            listenedPath = null;
        }
    }

    private void OnPathChanged()
    {
        Refresh();
    }

    public void Refresh()
    {
        // With no path, or an index out of range (such as the default -1, or 3 on a three-point
        // path), it raises onFollowNone and leaves FollowVoxel where it was. RequireComponent
        // ensures that GetComponent finds a FollowVoxel.
        if (path != null && pointIndex >= 0 && pointIndex < path.PointCount)
        {
            vec3i point = path.GetPoint(pointIndex);
            GetComponent<FollowVoxel>().Voxel = point;
            onFollowPoint.Invoke(point);
        }
        else
        {
            onFollowNone.Invoke();
        }
    }

    #endregion
}
