using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A text effect that flips visible lines of a text component .<para />
// <para />
// Useful for curved text, For example: a transportation indicator above bus doors.
[AddComponentMenu("UI/Effects/FlipLines")]
public class FlipLines : BaseMeshEffect {

    public override void ModifyMesh(Mesh mesh) {
        using (var vh = new VertexHelper(mesh)) {
            this.ModifyMesh(vh);
        }
    }

    //$<inherited/>
    public override void ModifyMesh(VertexHelper vh) {
        // The stream is a triangle list with six vertices per character quad; the mesh is rebuilt
        // from the modified list.
        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        ModifyVertices(vertexList);

        vh.Clear();
        vh.AddUIVertexTriangleStream(vertexList);
    }

    //$<inherited/>
    public void ModifyVertices(List<UIVertex> vertexList) {
        if (!IsActive() || vertexList.Count == 0) {
            return;
        }

        var text = GetComponent<Text>();
        if (text == null) {
            return;
        }
        var charCount = TextEffectUtils.GetCharacterCount(vertexList);

        // First get the minimum and maximum extent of the text in the vertical dimension.
        float minY = float.PositiveInfinity, maxY = float.NegativeInfinity;
        // The full vertical extent of all vertices; its middle is the axis lines are mirrored
        // around.
        for (int i = vertexList.Count - 1; i >= 0; i--) {
            var y = vertexList[i].position.y;

            if (y < minY) {
                minY = y;
            }

            if (y > maxY) {
                maxY = y;
            }
        }

        var centerY = (maxY + minY) * 0.5f;

        // Move each visible line around the vertical center.
        int c1 = 0;
        // Each pass consumes one line: c1 stops at the first character of the next line.
        while (c1 < charCount) {
            float firstLineTop = 0f, firstLineBottom = 0f;

            // Find out the min and maximum height of the current line of characters.
            int firstCharInLine = c1;
            // Character c owns vertices 6c to 6c+5; vertex 0 is read as its top and vertex 2 as
            // its bottom.
            for (; c1 < charCount; c1++) {
                var lineTop = vertexList[6 * c1].position.y;
                var lineBottom = vertexList[6 * c1 + 2].position.y;

                if (c1 == firstCharInLine) {
                    firstLineTop = lineTop;
                    firstLineBottom = lineBottom;
                } else if (lineTop >= firstLineBottom) {
                    firstLineTop = Mathf.Max(lineTop, firstLineTop);
                    firstLineBottom = Mathf.Min(lineBottom, firstLineBottom);
                } else {
                    break;
                }
            }

            // Figure out a translation that places the line over the imaginary flipped line around the midle
            var localCenterY = 0.5f * (firstLineTop + firstLineBottom);
            // Moving by twice the distance to the center mirrors the line's middle. For example,
            // if the text spans -100 to 100 and a line is centered at 80, it moves by -160 to -80.
            // Glyphs are not inverted, only the order of the lines.
            var translationY = 2 * (centerY - localCenterY);

            // Do the actual translation of each character on the current line.
            for (int i = firstCharInLine; i < c1; i++) {
                var first = 6 * i;

                // All six vertices move together; UIVertex is a struct, so each copy is written
                // back.
                for (int j = 5; j >= 0; j--) {
                    var index = first + j;
                    var vertex = vertexList[index];

                    vertex.position.y += translationY;
                    // Store the chnages
                    vertexList[index] = vertex;
                }
            }
        }
    }
}
