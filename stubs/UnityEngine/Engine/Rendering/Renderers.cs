// Stand-in for Unity: MeshFilter and the Renderer family keep their mesh and materials as data (material/materials
// instantiate per-renderer copies on first use as Unity does); nothing is drawn.
using System;

namespace UnityEngine
{
    public partial class MeshFilter : Component
    {
        private Mesh _sharedMesh;
        private Mesh _instance;

        public Mesh sharedMesh
        {
            get => _sharedMesh;
            set { _sharedMesh = value; _instance = null; }
        }

        /// <summary>The filter's own copy of the shared mesh, made on first access (a new empty mesh when none).</summary>
        public Mesh mesh
        {
            get
            {
                if (_instance != null && _instance == _sharedMesh) return _instance;
                Mesh copy = _sharedMesh != null ? _sharedMesh.CloneInternal() : new Mesh();
                if (_sharedMesh != null) copy.name = _sharedMesh.name + " Instance";
                _sharedMesh = _instance = copy;
                return copy;
            }
            set { _sharedMesh = value; _instance = value; }
        }
    }

    public partial class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _shared = new Material[0];
        private bool[] _instanced = new bool[0];

        public bool enabled { get => _enabled; set => _enabled = value; }

        public Material[] sharedMaterials
        {
            get => (Material[])_shared.Clone();
            set
            {
                _shared = value == null ? new Material[0] : (Material[])value.Clone();
                _instanced = new bool[_shared.Length];
            }
        }

        public Material sharedMaterial
        {
            get => _shared.Length > 0 ? _shared[0] : null;
            set
            {
                // Arrays are replaced, never changed in place: a clone made by Instantiate may share them.
                var m = _shared.Length == 0 ? new Material[1] : (Material[])_shared.Clone();
                var f = _instanced.Length == 0 ? new bool[1] : (bool[])_instanced.Clone();
                m[0] = value; f[0] = false;
                _shared = m; _instanced = f;
            }
        }

        public Material material
        {
            get { return _shared.Length > 0 ? Instanced(0) : null; }
            set { sharedMaterial = value; _instanced[0] = true; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _shared.Length; i++) Instanced(i);
                return (Material[])_shared.Clone();
            }
            set
            {
                sharedMaterials = value;
                var f = new bool[_shared.Length];
                for (int i = 0; i < f.Length; i++) f[i] = true;
                _instanced = f;
            }
        }

        private Material Instanced(int i)
        {
            if (_instanced[i]) return _shared[i];
            var m = (Material[])_shared.Clone();
            var f = (bool[])_instanced.Clone();
            if (m[i] != null)
            {
                var copy = new Material(m[i]);
                copy.name = m[i].name + " (Instance)";
                m[i] = copy;
            }
            f[i] = true;
            _shared = m; _instanced = f;
            return m[i];
        }

        /// <summary>World axis-aligned bounds of the mesh drawn by this renderer.</summary>
        public Bounds bounds
        {
            get
            {
                // A skinned renderer's bounds here are its shared mesh's bounds moved by its own
                // transform. This stub ignores bones and animated poses, while Unity's skinned
                // bounds follow the root bone.
                Mesh m = this is SkinnedMeshRenderer s ? s.sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                return PhysicsMath.TransformBounds(m.bounds, transform.localToWorldMatrix);
            }
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
}
