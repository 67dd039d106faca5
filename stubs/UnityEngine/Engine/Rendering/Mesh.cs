// Stand-in for Unity: Mesh holds vertex, index, normal, colour and uv data for real, recalculates normals and bounds;
// nothing is sent to a GPU (MarkDynamic/UploadMeshData only mark the mesh, UploadMeshData(true) makes it unreadable).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public partial class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector4[] _tangents = new Vector4[0];
        private Color32[] _colors = new Color32[0];
        private Vector2[][] _uvs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        private readonly List<int[]> _indices = new List<int[]> { new int[0] };
        private readonly List<MeshTopology> _topologies = new List<MeshTopology> { MeshTopology.Triangles };
        private Bounds _bounds;
        private bool _readable = true;

        public Mesh() { }

        public bool isReadable => _readable;
        public int vertexCount => _vertices.Length;
        public Bounds bounds { get => _bounds; set => _bounds = value; }
        internal bool IsDynamic { get; private set; }

        private bool CheckReadable(string what)
        {
            if (_readable) return true;
            Debug.LogError("Not allowed to access " + what + " on mesh '" + name + "' (isReadable is false; Read/Write must be enabled in the import settings)");
            return false;
        }

        private static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices
        {
            get => CheckReadable("vertices") ? Copy(_vertices) : new Vector3[0];
            set { _vertices = Copy(value); }
        }

        public Vector3[] normals
        {
            get => CheckReadable("normals") ? Copy(_normals) : new Vector3[0];
            set => _normals = Copy(value);
        }

        public Vector4[] tangents
        {
            get => CheckReadable("tangents") ? Copy(_tangents) : new Vector4[0];
            set => _tangents = Copy(value);
        }

        public Color32[] colors32
        {
            get => CheckReadable("colors") ? Copy(_colors) : new Color32[0];
            set => _colors = Copy(value);
        }

        public Color[] colors
        {
            get
            {
                if (!CheckReadable("colors")) return new Color[0];
                var r = new Color[_colors.Length];
                for (int i = 0; i < r.Length; i++) r[i] = _colors[i];
                return r;
            }
            set
            {
                var c = new Color32[value == null ? 0 : value.Length];
                for (int i = 0; i < c.Length; i++) c[i] = value[i];
                _colors = c;
            }
        }

        public Vector2[] uv { get => GetUv(0); set => _uvs[0] = Copy(value); }
        public Vector2[] uv2 { get => GetUv(1); set => _uvs[1] = Copy(value); }
        public Vector2[] uv3 { get => GetUv(2); set => _uvs[2] = Copy(value); }
        public Vector2[] uv4 { get => GetUv(3); set => _uvs[3] = Copy(value); }
        private Vector2[] GetUv(int channel) => CheckReadable("uv") ? Copy(_uvs[channel]) : new Vector2[0];

        public int subMeshCount
        {
            get => _indices.Count;
            set
            {
                value = Math.Max(value, 0);
                while (_indices.Count > value) { _indices.RemoveAt(_indices.Count - 1); _topologies.RemoveAt(_topologies.Count - 1); }
                while (_indices.Count < value) { _indices.Add(new int[0]); _topologies.Add(MeshTopology.Triangles); }
            }
        }

        /// <summary>All triangle sub-meshes one after the other.</summary>
        public int[] triangles
        {
            get => CheckReadable("triangles") ? TrianglesInternal() : new int[0];
            // Unity also checks that the count is a multiple of three and that every index is
            // below vertexCount, and it recalculates bounds on assignment. This stub stores the
            // array unchecked and leaves bounds as they were, so call RecalculateBounds after
            // assigning.
            set
            {
                _indices.Clear(); _topologies.Clear();
                _indices.Add(Copy(value)); _topologies.Add(MeshTopology.Triangles);
            }
        }

        internal int[] TrianglesInternal()
        {
            var all = new List<int>();
            for (int i = 0; i < _indices.Count; i++)
                if (_topologies[i] == MeshTopology.Triangles) all.AddRange(_indices[i]);
            return all.ToArray();
        }

        internal Vector3[] VerticesInternal => _vertices;

        public int[] GetIndices(int submesh)
        {
            CheckSubMesh(submesh);
            return CheckReadable("indices") ? Copy(_indices[submesh]) : new int[0];
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh < 0) throw new IndexOutOfRangeException("submesh " + submesh);
            // Here a submesh past the end grows subMeshCount, while Unity logs an error and needs
            // subMeshCount raised first. Unity's SetIndices also recalculates bounds by default,
            // and this one does not.
            if (submesh >= _indices.Count) subMeshCount = submesh + 1;
            _indices[submesh] = Copy(indices);
            _topologies[submesh] = topology;
        }

        private void CheckSubMesh(int submesh)
        {
            if (submesh < 0 || submesh >= _indices.Count)
                throw new IndexOutOfRangeException("Failed getting indices. Submesh index " + submesh + " is out of bounds.");
        }

        public void Clear() => Clear(true);

        /// <summary>
        /// keepVertexLayout is ignored because the stub has no vertex layout. Unity clears the data
        /// either way and, when the flag is true, keeps only the attribute layout.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _tangents = new Vector4[0]; _colors = new Color32[0];
            for (int i = 0; i < _uvs.Length; i++) _uvs[i] = new Vector2[0];
            _indices.Clear(); _topologies.Clear();
            _indices.Add(new int[0]); _topologies.Add(MeshTopology.Triangles);
            _bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { _bounds = default(Bounds); return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            _bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Per-vertex normals: the sum of the (area weighted) normals of the triangles using the vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int s = 0; s < _indices.Count; s++)
            {
                if (_topologies[s] != MeshTopology.Triangles) continue;
                int[] t = _indices[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    int a = t[i], b = t[i + 1], c = t[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                    n[a] += face; n[b] += face; n[c] += face;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        internal override Object InstantiateCopy() => CloneInternal();

        internal Mesh CloneInternal()
        {
            var m = new Mesh();
            m.name = name;
            m._vertices = Copy(_vertices); m._normals = Copy(_normals); m._tangents = Copy(_tangents); m._colors = Copy(_colors);
            for (int i = 0; i < _uvs.Length; i++) m._uvs[i] = Copy(_uvs[i]);
            m._indices.Clear(); m._topologies.Clear();
            foreach (var ix in _indices) m._indices.Add(Copy(ix));
            m._topologies.AddRange(_topologies);
            m._bounds = _bounds;
            m.IsDynamic = IsDynamic;
            return m;
        }

        public void MarkDynamic() { IsDynamic = true; }

        public void UploadMeshData(bool markNoLongerReadable)
        {
            if (markNoLongerReadable) _readable = false;
        }
    }
}
