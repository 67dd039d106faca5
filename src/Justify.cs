/*
 * Spreads the characters of each line of a sibling Text across the full width of its
 * RectTransform. ModifyMesh reads the mesh as a triangle stream, ModifyVertices shifts characters
 * using the line and character layout cached by the Text's generator, and the stream is written
 * back. Lines are walked from last to first, and each line's range ends where the following line's
 * range began.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//$<summary>
//$ A text effect that justifies a text by extending its character line extends.
//$</summary>
[AddComponentMenu("UI/Effects/Justify")]
public class Justify : BaseMeshEffect {
    public enum Type {
        //$<summary>
        //$Vertical Justify
        //$</summary>
        Vertical, 
        //$<summary>
        //$Horizontal Justify
        //$</summary>
        Horizontal }

    public override void ModifyMesh(Mesh mesh) {
        using (var vh = new VertexHelper(mesh)) {
            this.ModifyMesh(vh);
        }
    }
    //$<inherited/>
    public override void ModifyMesh(VertexHelper vh) {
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

        var rt = (RectTransform)transform;
        float width = rt.rect.width;

        UILineInfo[] lines = text.cachedTextGenerator.GetLinesArray();
        UICharInfo[] characters = text.cachedTextGenerator.GetCharactersArray();

        int fromChar = characters.Length - 1;
        int toChar = fromChar;
        int firstChar = fromChar;
        for (int i = lines.Length - 1; i >= 0; i--) {
            var line = lines[i];
            firstChar = line.startCharIdx;

            // Lines with fewer than two characters have no gap to widen and are left unchanged.
            int charCount = toChar - firstChar;
            if (charCount >= 2) {
                // First calculate the sum of the character widths
                float lineWidth = 0f;
                for (int j = firstChar; j < toChar; j++) {
                    lineWidth += characters[j].charWidth;
                }

                float leftover = (width - lineWidth);

                if (leftover > 0) {
                    // Every gap gets an equal share: width 100 and three characters of width 20
                    // leave 40, so extend is 20, the second and third characters move by 20 and 40
                    // and the first stays put.
                    float extend = leftover / (charCount - 1);
                    Vector3 translation = new Vector3(extend, 0, 0);

                    for (int j = firstChar + 1; j < toChar; j++) {
                        TextEffectUtils.TranslateCharacter(vertexList, j, translation);

                        translation.x += extend;
                    }
                }
            }

            // The previous line is then handled up to, but not including, index firstChar - 1.
            toChar = firstChar - 1;
        }
    }
}
