// Stand-in for Unity: IMeshModifier and BaseMeshEffect for real - an enabled effect rewrites its Graphic's vertices each time
// the graphic rebuilds its mesh (ModifyMesh(VertexHelper)), and enabling/disabling it marks the graphic's vertices dirty.
using System;

namespace UnityEngine.UI
{
    public interface IMeshModifier
    {
        [Obsolete("use IMeshModifier.ModifyMesh (VertexHelper verts) instead", false)]
        void ModifyMesh(Mesh mesh);
        void ModifyMesh(VertexHelper verts);
    }

    public abstract partial class BaseMeshEffect : EventSystems.UIBehaviour, IMeshModifier
    {
        [NonSerialized] private Graphic m_Graphic;

        protected BaseMeshEffect() { }

        protected Graphic graphic
        {
            get
            {
                if (m_Graphic == null || m_Graphic.gameObject != gameObject) m_Graphic = GetComponent<Graphic>();
                return m_Graphic;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDidApplyAnimationProperties();
        }

        /// <summary>The old mesh form: runs the VertexHelper form on the mesh's vertices and writes them back.</summary>
        public virtual void ModifyMesh(Mesh mesh)
        {
            using (var vh = new VertexHelper(mesh))
            {
                ModifyMesh(vh);
                vh.FillMesh(mesh);
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
