/*
 * Draws a VertexPath with immediate-mode GL in OnRenderObject: a wire cube at each key point and
 * line segments through every path vertex. Colours run from startColor to endColor along the open
 * path and, when looping, back to startColor along the closing segment. Positions come from the
 * target mesh's vertex array by id and are placed with this object's transform. Path changes only
 * mark the drawer dirty, and the points are rebuilt on the next render.
 */
using System.Collections.Generic;
using UnityEngine;

public class VertexPathDrawer : MonoBehaviour {
    [Header("Target")]
    [SerializeField]
    private VertexPath path;

    [Header("Options")]
    public float cubeSize = 0.1f;
    public Material cubeMaterial;
    public Material lineMaterial;
    public Color startColor;
    public Color endColor;

    private VertexPath registeredPath;
    /// <summary>
    /// Starts true so the first render computes the points.
    /// </summary>
    private bool dirty = true;

    /// <summary>
    /// Positions of AllPoints, with allColors kept parallel to them by index.
    /// </summary>
    private List<Vector3> allLocalPoints = new List<Vector3>();
    private List<Color> allColors = new List<Color>();

    private List<Vector3> keyLocalPoints = new List<Vector3>();
    private List<Color> keyColors = new List<Color>();

    /// <summary>
    /// Corner offsets of a cube cubeSize wide, refreshed on each recalculation.
    /// </summary>
    private Vector3[] cubePoints = new Vector3[8];

    public VertexPath Path {
        get { return path; }
        set {
            if (value == path) {
                return;
            }
            path = value;
            dirty = true;
            // While inactive, subscription waits for OnEnable.
            if (isActiveAndEnabled) {
                StartListening();
            }
        }
    }
    
    private void OnValidate() {
    }

    #region Listening

    private void OnEnable() {
        StartListening();
    }

    private void OnDisable() {
        StopListening();
    }

    private void StartListening() {
        StopListening();
        if (path != null) {
            path.onChange.AddListener(OnPathChange);
            registeredPath = path;
        }
    }

    private void StopListening() {
        if (registeredPath != null) {
            registeredPath.onChange.RemoveListener(OnPathChange);
            registeredPath = null;
        }
    }

    public void OnPathChange() {
        dirty = true;
    }

    #endregion

    #region Point calculations

    private void RecalculatePoints() {
        // Cleared first, so a path or target that is missing leaves nothing to draw.
        dirty = false;
        allLocalPoints.Clear();
        allColors.Clear();
        keyLocalPoints.Clear();
        keyColors.Clear();

        if (path == null) {
            return;
        }
        EditableMesh target = path.Target;
        MeshData data = target != null ? target.Data : null;
        if (data == null) {
            return;
        }
        Vector3[] vertices = data.Vertices;
        foreach (VertexData v in path.KeyPoints) {
            keyLocalPoints.Add(vertices[v.id]);
        }
        int keyPointsCount = keyLocalPoints.Count;
        if (keyPointsCount == 0) {
            return;
        }
        foreach (VertexData v in path.AllPoints) {
            allLocalPoints.Add(vertices[v.id]);
        }
        int allPointsCount = allLocalPoints.Count;
        // The open path gets a gradient over its first firstLineCount points. When looping adds
        // more, the duplicated end colour is removed and a reverse gradient covers the rest. For
        // example, 5 open points out of 7 give 5 colours, then one is removed and 3 are added, for
        // 7 in all.
        if (allPointsCount > 2) {
            int firstLineCount = path.GetAllPointsCount(false);
            PushColors(allLocalPoints, 0, firstLineCount - 1, startColor, endColor, allColors);
            if (allPointsCount > firstLineCount) {
                allColors.RemoveAt(firstLineCount - 1);
                PushColors(allLocalPoints, firstLineCount - 1, allPointsCount - 1, endColor, startColor, allColors);
            }
        } else if (allPointsCount > 0) {
            // With one or two points there is nothing to interpolate, so the start and end colours
            // are used directly.
            keyColors.Add(startColor);
            keyColors.Add(endColor);
            allColors.Add(startColor);
            allColors.Add(endColor);
        }
        foreach (int index in path.KeyPointsIndices) {
            // Each key point takes the colour at its position in AllPoints.
            keyColors.Add(allColors[index]);
        }

        float r = 0.5f * cubeSize;
        cubePoints[0] = new Vector3(-r, -r, -r);
        cubePoints[1] = new Vector3(-r, -r, r);
        cubePoints[2] = new Vector3(-r, r, -r);
        cubePoints[3] = new Vector3(-r, r, r);
        cubePoints[4] = new Vector3(r, -r, -r);
        cubePoints[5] = new Vector3(r, -r, r);
        cubePoints[6] = new Vector3(r, r, -r);
        cubePoints[7] = new Vector3(r, r, r);
    }

    /// <summary>
    /// Adds one colour per point from firstIndex to lastIndex. Interior colours are interpolated by
    /// the share of polyline length covered so far. For example, segments of length 1 and 3 give t
    /// = 0, 0.25 and 1.
    /// </summary>
    private void PushColors(List<Vector3> points, int firstIndex, int lastIndex, Color startColor, Color endColor,
            List<Color> colors) {
        if (lastIndex < firstIndex) {
            return;
        }
        colors.Add(startColor);
        if (lastIndex == firstIndex) {
            return;
        }
        float distanceSum = 0f;
        for (int d = firstIndex + 1; d <= lastIndex; d++) {
            distanceSum += Vector3.Distance(points[d], points[d - 1]);
        }
        float invDistanceSum = 1f / distanceSum;

        float accumulatedDistance = 0f;
        for (int i = firstIndex + 1; i < lastIndex; i++) {
            accumulatedDistance += Vector3.Distance(points[i], points[i - 1]);
            allColors.Add(Color.Lerp(startColor, endColor, accumulatedDistance * invDistanceSum));
        }
        colors.Add(endColor);
    }

    #endregion

    #region Rendering

    public void OnRenderObject() {
        if (dirty) {
            RecalculatePoints();
        }
        // Skips cameras whose culling mask excludes this object's layer.
        if ((Camera.current.cullingMask & (1 << gameObject.layer)) == 0) {
            return;
        }
        int count = allLocalPoints.Count;
        if (count == 0) {
            return;
        }

        GL.PushMatrix();
        // Vertex positions are mesh-local values, mapped here through this object's transform.
        GL.MultMatrix(transform.localToWorldMatrix);

        int pass = cubeMaterial.passCount;
        for (int p = 0; p < pass; p++) {
            cubeMaterial.SetPass(p);
            int keyPointsCount = keyLocalPoints.Count;
            // In LINES mode each pair of vertices forms one segment, so every cube takes 12 pairs.
            GL.Begin(GL.LINES);
            for (int i = 0; i < keyPointsCount; i++) {
                GL.Color(keyColors[i]);
                DrawVoxelCube(keyLocalPoints[i]);
            }
            GL.End();
        }

        if (count >= 2) {
            pass = lineMaterial.passCount;
            for (int p = 0; p < pass; p++) {
                lineMaterial.SetPass(p);
                GL.Begin(GL.LINES);
                GL.Color(allColors[0]);
                for (int i = 1; i < count; i++) {
                    // The colour is set before each vertex, so every segment blends from its start
                    // colour to its end colour.
                    GL.Vertex(allLocalPoints[i - 1]);
                    GL.Color(allColors[i]);
                    GL.Vertex(allLocalPoints[i]);
                }
                if (path.Loop && count >= 3) {
                    // Closes the loop from the last path vertex back to the first, which takes
                    // startColor.
                    GL.Vertex(allLocalPoints[count - 1]);
                    GL.Color(allColors[0]);
                    GL.Vertex(allLocalPoints[0]);
                }
                GL.End();
            }
        }

        GL.PopMatrix();
    }

    /// <summary>
    /// The 24 vertices make the 12 cube edges: four along x, then four along y, then four along z.
    /// </summary>
    private void DrawVoxelCube(Vector3 center) {
		Vector3 p0 = center + cubePoints[0];
		Vector3 p1 = center + cubePoints[1];
		Vector3 p2 = center + cubePoints[2];
		Vector3 p3 = center + cubePoints[3];
		Vector3 p4 = center + cubePoints[4];
		Vector3 p5 = center + cubePoints[5];
		Vector3 p6 = center + cubePoints[6];
		Vector3 p7 = center + cubePoints[7];

		GL.Vertex(p0);
		GL.Vertex(p4);
		GL.Vertex(p1);
		GL.Vertex(p5);
		GL.Vertex(p2);
		GL.Vertex(p6);
		GL.Vertex(p3);
		GL.Vertex(p7);
		GL.Vertex(p0);
		GL.Vertex(p2);
		GL.Vertex(p1);
		GL.Vertex(p3);
		GL.Vertex(p4);
		GL.Vertex(p6);
		GL.Vertex(p5);
		GL.Vertex(p7);
		GL.Vertex(p0);
		GL.Vertex(p1);
		GL.Vertex(p2);
		GL.Vertex(p3);
		GL.Vertex(p4);
		GL.Vertex(p5);
		GL.Vertex(p6);
		GL.Vertex(p7);
	}

    #endregion
}
