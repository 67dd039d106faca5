// Stand-in for Unity: LayerMask for real over a static table of the 32 layer names (Unity's builtin ones set:
// 0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI; the host may name the others through SetLayerName).
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct LayerMask
    {
        int m_Mask;

        static readonly string[] s_Names = NewNames();

        static string[] NewNames()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>Names a user layer (8..31 in Unity); the host uses it to mirror the project's tag manager.</summary>
        internal static void SetLayerName(int layer, string name) => s_Names[layer] = string.IsNullOrEmpty(name) ? null : name;

        /// <summary>Layer index of a name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++)
                if (s_Names[i] == layerName) return i;
            return -1;
        }

        /// <summary>Mask with the bits of the named layers; unknown names are skipped.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
