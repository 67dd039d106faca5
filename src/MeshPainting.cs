/*
 * Colours the vertex colour array of a MeshData in several ways: the whole mesh, chosen faces,
 * chosen vertices, or a per-face or per-vertex value mapped onto a two-colour gradient. Every
 * painter reads meshData.Colors once and passes each target index and colour to a SetColorFunc. It
 * then assigns the array back to meshData.Colors at the end. The two functions at the bottom are
 * the supplied strategies: SetColor overwrites an entry and multColor multiplies into it, so the
 * same painter can either replace or tint. Faces are painted through their three corner vertices,
 * so a vertex shared by neighbouring faces keeps the colour written last.
 */
using UnityEngine;

internal class MeshPainting{
    
    /// <summary>
    /// Strategy that writes color into meshColors at index; SetColor and multColor below are the
    /// two supplied here.
    /// </summary>
    public delegate void SetColorFunc(Color32[] meshColors, int index, Color32 color);

    #region FUNCTIONS

    //método general
    public static void PaintUniform(MeshData meshData, Color32 color, SetColorFunc setColor){
        // Colors is read once, edited in place and assigned back once after the loop; that final
        // assignment is what hands the edited array back to meshData.
        Color32[] meshColors = meshData.Colors;
        
        for (int i = meshColors.Length - 1; i >= 0; --i ){
            setColor( meshColors, i, color );
        }
        
        meshData.Colors = meshColors;
    }
    
    /// <summary>
    /// Encodes each vertex normal as a colour: each component in -1..1 maps to 0..1 by 0.5 + 0.5 *
    /// n, so normal (0, 1, 0) gives (0.5, 1, 0.5) with full alpha. The loop runs over the normals,
    /// so the colour array needs at least as many entries.
    /// </summary>
    public static void PaintByVertexNormals( MeshData meshData, SetColorFunc setColor ) {
        
        Color32[] meshColors = meshData.Colors;        
        Vector3[] meshNormals = meshData.Normals;
        
        for ( int i = meshNormals.Length - 1; i >= 0; --i ) {
            Vector3 normal = meshNormals[ i ];
            
            Color32 color = new Color(
                0.5f + 0.5f * normal.x,
                0.5f + 0.5f * normal.y,
                0.5f + 0.5f * normal.z,
                1.0f);
                    
            setColor( meshColors, i, color );
        }

        meshData.Colors = meshColors;
    }
    
    #endregion

    #region FACES

    /// <summary>
    /// Paints the three corner vertices of one face: face k's corners are the vertex indices in
    /// Triangles at slots 3k to 3k+2, so face 4 reads slots 12, 13 and 14. Colours are per vertex,
    /// so corners shared with other faces change for those faces too.
    /// </summary>
    public static void PaintFace(FaceData face, Color32 color, SetColorFunc setColor) {
        MeshData meshData = face.meshData;
        int[] triangles = meshData.Triangles;
        Color32[] meshColors = meshData.Colors;
        
        int index = face.index * 3;
        setColor(meshColors, triangles[ index ], color);
        ++index;
        setColor(meshColors, triangles[ index ], color);
        ++index;
        setColor(meshColors, triangles[ index ], color);
        
        meshData.Colors = meshColors;
    }
    
    /// <summary>
    /// Takes the mesh from the first face and uses it for all of them, so every face is expected to
    /// belong to the same mesh. Triangles and Colors are fetched once; an empty sequence touches
    /// nothing and skips the write-back.
    /// </summary>
    public static void PaintFaces(System.Collections.Generic.IEnumerable<FaceData> faces, Color32 color, SetColorFunc setColor) {
        System.Collections.Generic.IEnumerator<FaceData> enumerator = faces.GetEnumerator();
        
        if (enumerator.MoveNext()) {
            
            MeshData meshData = enumerator.Current.meshData;
            int[] triangles = meshData.Triangles;
            Color32[] meshColors = meshData.Colors;
            
            do{
                
                int index = enumerator.Current.index * 3;
                setColor(meshColors, triangles[ index ], color);
                ++index;
                setColor(meshColors, triangles[ index ], color);
                ++index;
                setColor(meshColors, triangles[ index ], color);
                
            } while (enumerator.MoveNext() );
            
            meshData.Colors = meshColors;
        }
    }

    #endregion

    #region VERTICES
    
    /// <summary>
    /// vertex.id indexes the colour array directly.
    /// </summary>
    public static void PaintVertices(MeshData meshData, System.Collections.Generic.IEnumerable<VertexData> vertices, Color32 color, SetColorFunc setColor) {
        Color32[] meshColors = meshData.Colors;
        
        foreach (VertexData vertex in vertices) {
            setColor(meshColors, vertex.id, color);
        }
        
        meshData.Colors = meshColors;
    }

    #endregion
    #region GRADIENT
        
    /// <summary>
    /// Colours each face by mapping getValue(face) onto a gradient between zeroColor and oneColor.
    /// Color.Lerp clamps the value, so 0.25 gives a point a quarter of the way along and 1.5 gives
    /// oneColor. With SetColor, a vertex shared by several faces keeps the colour of the last face
    /// enumerated.
    /// </summary>
    public static void PaintFacesByValue( MeshData meshData, System.Func<FaceData, float> getValue, Color zeroColor, Color oneColor, SetColorFunc setColor ) {
        Color32[] meshColors = meshData.Colors;
        int[] triangles = meshData.Triangles;
        int index = 0;
        
        // Face k colours the vertices stored in Triangles at 3k, 3k+1 and 3k+2.
        foreach ( FaceData d in meshData.faces ) {
            float value = getValue( d );
            Color32 color = Color.Lerp(zeroColor, oneColor, value);
            setColor( meshColors, triangles[ index ], color );
            ++index;
            setColor( meshColors, triangles[ index ], color );
            ++index;
            setColor( meshColors, triangles[ index ], color );
            ++index;
        }

        meshData.Colors = meshColors;
    }
    
    /// <summary>
    /// Same gradient mapping done per vertex, with the value computed from each vertex position.
    /// </summary>
    public static void PaintVerticesByValue(MeshData meshData, System.Func<Vector3, float> getValueFunc, Color zeroColor, Color oneColor, SetColorFunc setColor) {
        Vector3[] meshVertices = meshData.Vertices;
        Color32[] meshColors = meshData.Colors;
        
        for (int i = meshVertices.Length - 1; i >= 0; --i) {
            float value = getValueFunc( meshVertices[ i ] );
            Color32 color = Color.Lerp(zeroColor, oneColor, value);
            setColor( meshColors, i, color );
        }
        
        meshData.Colors = meshColors;
    }

    #endregion
    #region VERTEX GROUPS
    /// <summary>
    /// Paints group i with colors[i % colors.Length], cycling through the colours: with 5 groups
    /// and 2 colours, groups 0, 2 and 4 get colors[0]. colors must not be empty.
    /// </summary>
    public static void PaintVertexGroups( MeshData meshData, VertexDataSet[] groups, Color[] colors, SetColorFunc setColor ) {
        for ( int i = 0; i < groups.Length; ++i ) {
            PaintVertices( meshData, groups[i], colors[i%colors.Length], setColor );
        }
    }
    #endregion


    
    //----------------------------------------------------------------------
    // Coloring funcions to be used as setColor functions
    //----------------------------------------------------------------------

    
    public static void SetColor(Color32[] target, int colorIndex, Color32 color) {
        // Overwrites the entry; the colour already there is ignored.
        target[colorIndex] = color;
    }
    
    /// <summary>
    /// Multiplies channel by channel, using &gt;&gt; 8 as a division by 256: 200 and 128 give 25600
    /// &gt;&gt; 8 = 100. The largest product, 255 * 255, shifts down to 254, so every result fits a
    /// byte before the cast.
    /// </summary>
    public static void multColor(Color32[] target, int colorIndex, Color32 color) {
        Color32 newColor = target[colorIndex];
        int newR = (newColor.r * color.r) >> 8;
        int newG = (newColor.g * color.g) >> 8;
        int newB = (newColor.b * color.b) >> 8;
        int A = (newColor.a * color.a) >> 8;
        
        target[colorIndex] = new Color32((byte)newR, (byte)newG, (byte)newB, (byte)A);
    }
    
}
