/*
 * Draws a VoxelsPath in immediate mode: a wire cube the size of one voxel at each point, and line
 * segments between consecutive points. The colors form a gradient from startColor to endColor
 * along the path's length. Listeners on the SvoFilter and the path only set a dirty flag, and
 * positions, colors and cube corners are rebuilt lazily at the next OnRenderObject. The filter and
 * path actually subscribed are kept in listenedSvoFilter and listenedPath, so OnDisable unhooks
 * exactly those.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoxelsPathDrawer : MonoBehaviour
{
    #region Parameters

    [SerializeField]
    private SvoFilter svoFilter;

    [SerializeField]
    private VoxelsPath path;

    public Material cubeMaterial;

    public Material lineMaterial;

    public bool closePath = false;

    public Color startColor;

    public Color endColor;

    #endregion

    [System.NonSerialized]
    private SvoFilter listenedSvoFilter;

    [System.NonSerialized]
    private VoxelsPath listenedPath;

    /// <summary>
    /// Starts true so the first render computes everything.
    /// </summary>
    [System.NonSerialized]
    private bool dirty = true;

    /// <summary>
    /// Path points converted to local space in path order; colors holds one entry per point once
    /// there are three or more.
    /// </summary>
    [System.NonSerialized]
    private List<Vector3> localPoints = new List<Vector3>();

    [System.NonSerialized]
    private List<Color> colors = new List<Color>();

    /// <summary>
    /// The eight corners of a voxel-sized cube centred on the origin, which DrawVoxelCube moves
    /// onto each point.
    /// </summary>
    [System.NonSerialized]
    private Vector3[] cubePoints = new Vector3[8];

    #region MonoBehaviour functions

    private void OnValidate()
    {
        dirty = true;
    }

    private void OnEnable()
    {
        StartListeningSvo(svoFilter);
        StartListeningPath(path);
    }

    private void OnDisable()
    {
        StopListeningSvo();
        StopListeningPath();
    }

    #endregion

    #region Private/Internal functions

    private void StartListeningSvo(SvoFilter svoFilter)
    {
        StopListeningSvo();
        if (svoFilter != null)
        {
            svoFilter.onReferenceChanged.AddListener(OnReferencedSvoChanged);
            svoFilter.onVoxelsChanged.AddListener(OnVoxelsChanged);
            listenedSvoFilter = svoFilter;
        }
        dirty = true;
    }

    private void StopListeningSvo()
    {
        if (listenedSvoFilter != null)
        {
            listenedSvoFilter.onReferenceChanged.RemoveListener(OnReferencedSvoChanged);
            listenedSvoFilter.onVoxelsChanged.RemoveListener(OnVoxelsChanged);
            listenedSvoFilter = null;
        }
    }

    private void StartListeningPath(VoxelsPath path)
    {
        if (path != null)
        {
            path.onChange.AddListener(OnPathChange);
            listenedPath = path;
        }
        dirty = true;
    }

    private void StopListeningPath()
    {
        if (listenedPath != null)
        {
            listenedPath.onChange.RemoveListener(OnPathChange);
            listenedPath = null;
        }
    }

    private void OnReferencedSvoChanged(SparseVoxelOctree oldSvo, SparseVoxelOctree newSvo)
    {
        dirty = true;
    }

    private void OnVoxelsChanged(SparseVoxelOctree svo, List<vec3i> dirtyChunks)
    {
        // A voxel change dirties the drawing only when no list of dirty chunks is passed.
        if (dirtyChunks == null)
            dirty = true;
    }

    private void OnPathChange()
    {
        dirty = true;
    }

    private void RecalculatePoints()
    {
        // The flag is cleared first, so with no octree or path the lists stay empty and nothing is
        // drawn until another event.
        dirty = false;
        localPoints.Clear();
        colors.Clear();

        var svo = svoFilter != null ? svoFilter.SharedSvo : null;
        if (svo == null)
            return;

        if (path == null)
            return;

        var voxelsToLocalSpace = SvoUtility.GetVoxelsToLocalSpaceTransformMatrix(svo);
        foreach (var vox in path.Points)
        {
            localPoints.Add(TransformUtils.TransformPoint(voxelsToLocalSpace, vox));
        }
        int pointCount = localPoints.Count;
        // With more than two points, each interior color is lerped by its cumulative distance over
        // the total length. Segment lengths 1, 1 and 2 (total 4) give startColor, 25%, 50% and
        // endColor.
        if (pointCount > 2)
        {
            float totalLength = 0;
            for (int i = 1; i < pointCount; i++)
            {
                totalLength += Vector3.Distance(localPoints[i], localPoints[i - 1]);
            }
            var divLength = 1f / totalLength;
            colors.Add(startColor);
            float d = 0f;
            for (int i = pointCount - 1, j = 1; j < i; j++)
            {
                d += Vector3.Distance(localPoints[j], localPoints[j - 1]);
                colors.Add(Color.Lerp(startColor, endColor, d * divLength));
            }
            colors.Add(endColor);
        }
        else if (pointCount > 0)
        {
            // With one or two points only the two end colors are stored, and a single point uses
            // just startColor.
            colors.Add(startColor);
            colors.Add(endColor);
        }
        // Recalculate cube's unitary geometry
        float vl = svo.VoxelLength * 0.5f;
        cubePoints[0] = new Vector3(-vl, -vl, -vl);
        cubePoints[1] = new Vector3(-vl, -vl, +vl);
        cubePoints[2] = new Vector3(-vl, +vl, -vl);
        cubePoints[3] = new Vector3(-vl, +vl, +vl);
        cubePoints[4] = new Vector3(+vl, -vl, -vl);
        cubePoints[5] = new Vector3(+vl, -vl, +vl);
        cubePoints[6] = new Vector3(+vl, +vl, -vl);
        cubePoints[7] = new Vector3(+vl, +vl, +vl);
    }

    #endregion

    public void OnRenderObject()
    {
        // Rebuilding here rather than in each listener folds many changes into one recalculation
        // before drawing.
        if (dirty)
            RecalculatePoints();

        // Only drawn on cameras that render this object's layer
        if ((Camera.current.cullingMask & 1 << this.gameObject.layer) == 0)
            return;

        int pointCount = localPoints.Count;
        if (pointCount == 0)
            return;

        // Points are drawn in this object's local space by multiplying with its
        // localToWorldMatrix.
        GL.PushMatrix();
        GL.MultMatrix(transform.localToWorldMatrix);
        {
            // Draw voxels
            int cubePassCount = cubeMaterial.passCount;
            for (int p = 0; p < cubePassCount; p++)
            {
                // Every pass of the material draws all the cubes, and the GL.Color before each
                // cube tints all twelve of its edges.
                cubeMaterial.SetPass(p);
                GL.Begin(GL.LINES);
                for (int i = 0; i < pointCount; i++)
                {
                    GL.Color(colors[i]);
                    DrawVoxelCube(localPoints[i]);
                }
                GL.End();
            }
        }
        if (pointCount >= 2)
        {
            // Draw lines
            int lineCassCount = lineMaterial.passCount;
            for (int p = 0; p < lineCassCount; p++)
            {
                lineMaterial.SetPass(p);
                GL.Begin(GL.LINES);
                // GL.Color applies to the vertices that follow, so each segment shades from the
                // color of point i-1 to that of point i.
                GL.Color(colors[0]);
                for (int i = 1; i < pointCount; i++)
                {
                    GL.Vertex(localPoints[i - 1]);
                    GL.Color(colors[i]);
                    GL.Vertex(localPoints[i]);
                }
                if (closePath)
                {
                    // Closing needs three points, and the extra segment fades from the last
                    // point's color back to startColor.
                    if (pointCount >= 3)
                    {
                        GL.Vertex(localPoints[pointCount - 1]);
                        GL.Color(colors[0]);
                        GL.Vertex(localPoints[0]);
                    }
                }
                GL.End();
            }
        }
        GL.PopMatrix();
    }

    /// <summary>
    /// Emits 24 vertices, the twelve cube edges as pairs, so it must run between GL.Begin(GL.LINES)
    /// and GL.End.
    /// </summary>
    private void DrawVoxelCube(Vector3 center)
    {
        Vector3 p000 = center + cubePoints[0];
        Vector3 p00z = center + cubePoints[1];
        Vector3 p0y0 = center + cubePoints[2];
        Vector3 p0yz = center + cubePoints[3];
        Vector3 px00 = center + cubePoints[4];
        Vector3 px0z = center + cubePoints[5];
        Vector3 pxy0 = center + cubePoints[6];
        Vector3 pxyz = center + cubePoints[7];
        // Edges along X
        GL.Vertex(p000); GL.Vertex(px00);
        GL.Vertex(p00z); GL.Vertex(px0z);
        GL.Vertex(p0y0); GL.Vertex(pxy0);
        GL.Vertex(p0yz); GL.Vertex(pxyz);
        // Edges along Y
        GL.Vertex(p000); GL.Vertex(p0y0);
        GL.Vertex(p00z); GL.Vertex(p0yz);
        GL.Vertex(px00); GL.Vertex(pxy0);
        GL.Vertex(px0z); GL.Vertex(pxyz);
        // Edges along Z
        GL.Vertex(p000); GL.Vertex(p00z);
        GL.Vertex(p0y0); GL.Vertex(p0yz);
        GL.Vertex(px00); GL.Vertex(px0z);
        GL.Vertex(pxy0); GL.Vertex(pxyz);
    }
}
