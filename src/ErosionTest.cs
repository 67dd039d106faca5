/*
 * On a left mouse press, erodes the octree by one layer. Border voxels from SvoBorderVoxels,
 * enumerated with true, are collected when any neighbour along x or z is empty. Neighbours along y
 * are not checked. All collected voxels are then emptied at max depth, after the scan, so one
 * removal cannot expose further voxels within the same press.
 */
using System.Collections.Generic;
using UnityEngine;

public class ErosionTest : MonoBehaviour
{
    public SparseVoxelOctree svo;
    public Color traversedVoxelsColor = Color.magenta;
    public float duration = 10f;
    public bool depthTest = true;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            Process();
        }
    }

    public void Process()
    {
        int maxDepth = svo.MaxDepth;

        // Collect voxels to empty
        SvoBorderVoxels enumerator = new SvoBorderVoxels(svo, true);
        HashSet<vec3i> voxelsToEmpty = new HashSet<vec3i>();
        foreach (vec3i v in enumerator)
        {
            if (!svo.Get(v.x - 1, v.y, v.z) ||
                !svo.Get(v.x + 1, v.y, v.z) ||
                !svo.Get(v.x, v.y, v.z - 1) ||
                !svo.Get(v.x, v.y, v.z + 1))
            {
                voxelsToEmpty.Add(v);
            }
        }
        foreach (vec3i v in voxelsToEmpty)
        {
            svo.SetEmpty(maxDepth, v.x, v.y, v.z);
        }
    }
}
