using UnityEngine;

/// <summary>
/// <para>Component that moves, rotates (and can scale) a GameObject accordingly to the position/orientation of one of the
/// voxels of a <see cref="SparseVoxelOctree"/>.</para>
/// <para>This is useful to display, in the 3D world, UI related to a voxel (selection highlight, cursor, label, ...).</para>
/// </summary>
public class FollowVoxel : MonoBehaviour
{
    /// <summary>
    /// The <see cref="SvoFilter"/> owning the SVO the voxels belong to.
    /// </summary>
    [Header("Target")]
    public SvoFilter svoFilter;
    /// <summary>
    /// The followed voxel (exposed through the <see cref="Voxel"/> property).
    /// </summary>
    [SerializeField]
    private vec3i voxel;
    /// <summary>
    /// Remembers which filter holds the listeners, so they can be removed even after svoFilter is
    /// reassigned.
    /// </summary>
    private SvoFilter listenedSvoFilter;

    /// <summary>If <c>true</c>, copies the length of a voxel to the scale of the GameObject.</summary>
    [SerializeField]
    private bool copyVoxelScale = true;

    /// <summary>Event raised when the followed voxel is considered changed.</summary>
    public Vec3iEvent onVoxelChange = new Vec3iEvent();

    /// <summary>
    /// Gets or sets the position of the voxel to which move the GameObject.
    /// <para>The associated <see cref="onVoxelChange"/> event is raised when set to a different value than the current one.</para>
    /// </summary>
    public vec3i Voxel
    {
        get
        {
            return voxel;
        }
        set
        {
            if (value != voxel)
            {
                voxel = value;
                Refresh();
                onVoxelChange.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Copy the length of a voxel to the scale of the GameObject.
    /// </summary>
    public bool CopyVoxelScale
    {
        get
        {
            return copyVoxelScale;
        }
        set
        {
            if (value != copyVoxelScale)
            {
                copyVoxelScale = value;
                Refresh();
            }
        }
    }

    #region Events listening

    private void OnValidate()
    {
        // Inspector edits during play re-attach listeners to the filter that may now be assigned,
        // and then reposition.
        if (isActiveAndEnabled && Application.isPlaying)
        {
            StartListening();
        }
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
        StartListeningSvo(svoFilter);
        Refresh();
    }

    private void StopListening()
    {
        StopListeningSvo();
    }

    private void StartListeningSvo(SvoFilter svoFilter)
    {
        // Listeners are always detached first, so calling this again never adds duplicate
        // listeners.
        StopListeningSvo();
        if (svoFilter != null)
        {
            svoFilter.onReferenceChanged.AddListener(OnReferencedSvoChange);
            svoFilter.onVoxelsChanged.AddListener(OnVoxelsChanged);
            listenedSvoFilter = svoFilter;
        }
    }

    private void StopListeningSvo()
    {
        if (listenedSvoFilter != null)
        {
            listenedSvoFilter.onReferenceChanged.RemoveListener(OnReferencedSvoChange);
            listenedSvoFilter.onVoxelsChanged.RemoveListener(OnVoxelsChanged);
            listenedSvoFilter = null;
        }
    }

    private void OnReferencedSvoChange(SparseVoxelOctree oldSvo, SparseVoxelOctree newSvo)
    {
        Refresh();
    }

    private void OnVoxelsChanged(SparseVoxelOctree svo, System.Collections.Generic.List<vec3i> dirtyChunks)
    {
        // Edits to specific chunks don't move the voxel grid, so only a change to the whole SVO
        // triggers a refresh.
        if (dirtyChunks == null) // null = whole SVO can be considered changed
        {
            Refresh();
        }
    }

    # endregion

    /// <summary>
    /// Moves/rotates/scales the GameObject according to <see cref="Voxel"/> and its enclosing <see cref="SparseVoxelOctree"/>.
    /// </summary>
    public void Refresh()
    {
        SparseVoxelOctree svo = svoFilter != null ? svoFilter.SharedSvo : null;
        if (svo == null)
        {
            return;
        }

        Transform selfTransform = transform;
        Transform svoTransform = svoFilter.transform;
        selfTransform.position = TransformUtils.TransformPoint(SvoUtility.GetVoxelsToWorldSpaceTransformMatrix(svo, svoTransform), (Vector3)voxel);
        selfTransform.rotation = svoTransform.rotation;
        if (copyVoxelScale)
        {
            float voxelLength = svo.VoxelLength;
            // The scale is reset to one first, so the measured ratio below is not affected by the
            // previous scale.
            selfTransform.localScale = Vector3.one;
            Vector3 scale = selfTransform.InverseTransformVector(svoTransform.TransformVector(Vector3.one)); // Get target scale
            // Multiplies by the SVO's scale as seen from this object, so the object ends up exactly
            // one voxel long in the SVO's scaled space.
            selfTransform.localScale = new Vector3(voxelLength * scale.x, voxelLength * scale.y, voxelLength * scale.z); // Zoom target to SVO scale
        }
    }
}
