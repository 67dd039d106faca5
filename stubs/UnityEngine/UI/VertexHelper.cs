// Stand-in for Unity: UIVertex and VertexHelper for real - the vertex/index lists a Graphic fills in OnPopulateMesh and mesh
// effects rewrite (streams, quads, triangles), copied to and from a Mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public partial struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;

        static readonly Color32 s_DefaultColor = new Color32(255, 255, 255, 255);
        static readonly Vector4 s_DefaultTangent = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = Vector3.back,
            tangent = s_DefaultTangent,
            color = s_DefaultColor,
            uv0 = Vector2.zero,
            uv1 = Vector2.zero,
            uv2 = Vector2.zero,
            uv3 = Vector2.zero
        };
    }
}

namespace UnityEngine.UI
{
    public partial class VertexHelper : IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color32> m_Colors = new List<Color32>();
        readonly List<Vector2> m_Uv0 = new List<Vector2>();
        readonly List<Vector2> m_Uv1 = new List<Vector2>();
        readonly List<Vector2> m_Uv2 = new List<Vector2>();
        readonly List<Vector2> m_Uv3 = new List<Vector2>();
        readonly List<Vector3> m_Normals = new List<Vector3>();
        readonly List<Vector4> m_Tangents = new List<Vector4>();
        readonly List<int> m_Indices = new List<int>();

        static readonly Vector4 s_DefaultTangent = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);
        static readonly Vector3 s_DefaultNormal = Vector3.back;

        public VertexHelper() { }

        /// <summary>Starts from the vertices, colours, uvs, normals, tangents and triangles of a mesh.</summary>
        public VertexHelper(Mesh m)
        {
            if (m == null) return;
            var positions = m.vertices ?? new Vector3[0];
            var colors = m.colors32;
            var uv0 = m.uv;
            var uv1 = m.uv2;
            var uv2 = m.uv3;
            var uv3 = m.uv4;
            var normals = m.normals;
            var tangents = m.tangents;
            for (int i = 0; i < positions.Length; i++)
            {
                m_Positions.Add(positions[i]);
                m_Colors.Add(colors != null && i < colors.Length ? colors[i] : new Color32(255, 255, 255, 255));
                m_Uv0.Add(uv0 != null && i < uv0.Length ? uv0[i] : Vector2.zero);
                m_Uv1.Add(uv1 != null && i < uv1.Length ? uv1[i] : Vector2.zero);
                m_Uv2.Add(uv2 != null && i < uv2.Length ? uv2[i] : Vector2.zero);
                m_Uv3.Add(uv3 != null && i < uv3.Length ? uv3[i] : Vector2.zero);
                m_Normals.Add(normals != null && i < normals.Length ? normals[i] : s_DefaultNormal);
                m_Tangents.Add(tangents != null && i < tangents.Length ? tangents[i] : s_DefaultTangent);
            }
            var triangles = m.triangles;
            if (triangles != null) m_Indices.AddRange(triangles);
        }

        public void Clear()
        {
            m_Positions.Clear(); m_Colors.Clear(); m_Uv0.Clear(); m_Uv1.Clear(); m_Uv2.Clear(); m_Uv3.Clear();
            m_Normals.Clear(); m_Tangents.Clear(); m_Indices.Clear();
        }

        /// <summary>
        /// Unity's VertexHelper also has currentIndexCount, SetUIVertex and AddUIVertexStream,
        /// which this stub lacks, so code calling them does not compile against it.
        /// </summary>
        public int currentVertCount => m_Positions.Count;

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = m_Positions[i];
            vertex.color = m_Colors[i];
            vertex.uv0 = m_Uv0[i];
            vertex.uv1 = m_Uv1[i];
            vertex.uv2 = m_Uv2[i];
            vertex.uv3 = m_Uv3[i];
            vertex.normal = m_Normals[i];
            vertex.tangent = m_Tangents[i];
        }

        /// <summary>Writes the vertices and triangles into the mesh (replacing what it held).</summary>
        public void FillMesh(Mesh mesh)
        {
            if (m_Positions.Count >= 65000) throw new ArgumentException("Mesh can not have more than 65000 vertices");
            mesh.Clear();
            mesh.vertices = m_Positions.ToArray();
            mesh.colors32 = m_Colors.ToArray();
            mesh.uv = m_Uv0.ToArray();
            mesh.uv2 = m_Uv1.ToArray();
            mesh.uv3 = m_Uv2.ToArray();
            mesh.uv4 = m_Uv3.ToArray();
            mesh.normals = m_Normals.ToArray();
            mesh.tangents = m_Tangents.ToArray();
            mesh.triangles = m_Indices.ToArray();
            mesh.RecalculateBounds();
        }

        public void Dispose() { Clear(); }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
        {
            AddVert(position, color, uv0, uv1, Vector2.zero, Vector2.zero, normal, tangent);
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3, Vector3 normal, Vector4 tangent)
        {
            m_Positions.Add(position);
            m_Colors.Add(color);
            m_Uv0.Add(uv0);
            m_Uv1.Add(uv1);
            m_Uv2.Add(uv2);
            m_Uv3.Add(uv3);
            m_Normals.Add(normal);
            m_Tangents.Add(tangent);
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            AddVert(position, color, uv0, Vector2.zero, s_DefaultNormal, s_DefaultTangent);
        }

        public void AddVert(UIVertex v)
        {
            AddVert(v.position, v.color, v.uv0, v.uv1, v.uv2, v.uv3, v.normal, v.tangent);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        /// <summary>Four vertices in order around the quad; two triangles (0,1,2) and (2,3,0).</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        /// <summary>Adds a triangle list: every three vertices make one triangle.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = currentVertCount;
            foreach (var v in verts) AddVert(v);
            for (int i = 0; i + 2 < verts.Count; i += 3) AddTriangle(start + i, start + i + 1, start + i + 2);
        }

        /// <summary>The triangles as a list of vertices, three per triangle (a quad gives six).</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            var v = new UIVertex();
            foreach (int i in m_Indices)
            {
                PopulateUIVertex(ref v, i);
                stream.Add(v);
            }
        }
    }
}
