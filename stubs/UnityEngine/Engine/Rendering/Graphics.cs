// Stand-in for Unity: drawing does nothing. Graphics.Blit copies (scaled, nearest pixel) between two pixel-buffer
// textures (the material is ignored; a null destination is the screen, which is never drawn). GL, Gizmos and
// Graphics.DrawMeshNow draw nothing (Gizmos keep their colour and matrix). QualitySettings, LOD/LODGroup, ReflectionProbe, TextMesh
// and GUIText keep their values only.
using System;

namespace UnityEngine
{
    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Copy(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Copy(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => Copy(source, dest);
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }

        private static void Copy(Texture source, Texture dest)
        {
            if (source == null || dest == null || (object)source == dest) return;
            Texture.CopyScaled(source, dest);
        }

        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
    }

    public sealed partial class GL
    {
        public const int LINES = 1;

        public static bool wireframe { get; set; }

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Color(Color c) { }
        /// <summary>
        /// Leaves the pixels of any active render texture unchanged, whereas Unity's GL.Clear
        /// clears the current render target.
        /// </summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Flush() { }
    }

    public sealed partial class Gizmos
    {
        static Gizmos() { EngineHost.ResetHooks += () => { color = UnityEngine.Color.white; matrix = Matrix4x4.identity; }; }

        public static Color color { get; set; } = UnityEngine.Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawMesh(Mesh mesh) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
        public static void DrawWireMesh(Mesh mesh) { }
        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
    }

    public sealed partial class QualitySettings
    {
        static QualitySettings() { EngineHost.ResetHooks += () => { shadowDistance = 150f; antiAliasing = 0; vSyncCount = 1; }; }

        public static float shadowDistance { get; set; } = 150f;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
        /// <summary>
        /// Always gives this single fixed level name, whereas Unity lists the quality levels set up
        /// in the project.
        /// </summary>
        public static string[] names => new[] { "Stand-in" };
    }

    public partial struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.fadeTransitionWidth = 0f;
            this.renderers = renderers;
        }
    }

    public partial class LODGroup : Component
    {
        private LOD[] _lods = new LOD[0];

        public bool enabled { get; set; } = true;
        public float size { get; set; } = 1f;

        public LOD[] GetLODs() => (LOD[])_lods.Clone();
        public void SetLODs(LOD[] lods) { _lods = lods == null ? new LOD[0] : (LOD[])lods.Clone(); }
        /// <summary>
        /// Leaves size unchanged, whereas Unity recomputes the group's size and reference point
        /// from the bounds of its renderers.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public partial class ReflectionProbe : Behaviour
    {
        private static int _nextRender;

        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Vector3 center { get; set; }
        public Texture texture { get; private set; }

        /// <summary>Nothing is rendered; each call returns a new id.</summary>
        public int RenderProbe() => ++_nextRender;
        public int RenderProbe(RenderTexture targetTexture) { texture = targetTexture; return ++_nextRender; }
    }

    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Color color { get; set; } = UnityEngine.Color.white;
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; }
        public Font font { get; set; }
    }

    public partial class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = UnityEngine.Color.white;
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public Font font { get; set; }
    }
}
