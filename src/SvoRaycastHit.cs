using UnityEngine;

// Voxel raycast hit info
public struct SvoRaycastHit
{
    // depth of the voxel's node
    public int depth;

    // coordinates of the voxel (in the range 0..2^depth), position is relative to SVO mountPoint and bounds.
    // For example if SVO has bounds (size = 1) and depth = 2, then mountPoint = (0,0,0), voxel.position = (0..4);
    // position = (mountPoint+voxel.position/2^depth)*boundsSize;
    public vec3i position;

    // Distance from SVO mount point to collision point
    public float distance;

    // Voxel's node index
    public SparseVoxelOctree.NodeRef node;
}
