using System.Collections;
using UnityEngine;

namespace Pulp
{
    /// <summary> Loads, activates, deactivates and destroys a prefab. </summary>
    public class PrefabLoader : ContentLoader
    {
        //=========================================================================//
        //==== VARS ===============================================================//

        [Header("Parameters")]
        [SerializeField] GameObject prefab;

        /// <summary> Whether to use a wire gizmo or a box gizmo. </summary>
        public bool wireGizmo = false;

        GameObject instance;

        [Header("Debug")]
        /// <summary> Color of the prefab gizmo. </summary>
        public Color gizmoColor = Color.cyan;
        /// <summary> Color of the prefab gizmo when selected. </summary>
        public Color selectedGizmoColor = Color.yellow;

        //=========================================================================//
        //==== GET / SET ==========================================================//

        /// <summary> The prefab to load. Change make the loader load the new prefab if it already loaded one. </summary>
        public GameObject Prefab
        {
            get { return prefab; }
            set
            {
                if (value != prefab)
                {
                    prefab = value;

                    // Swapping the prefab while loaded or loading reloads so the new prefab
                    // replaces the instance.
                    if (Status == LoadStatus.Loaded || Status == LoadStatus.Loading) Reload();
                }
            }
        }

        /// <summary> The active instance of the loader prefab. Can be null if none was loaded. </summary>
        public GameObject CreatedInstance { get { return instance; } }

        //=========================================================================//

        public void SetNullPrefab()
        {
            Prefab = null;
        }

        public void SetPrefab(Component c)
        {
            Prefab = c != null ? c.gameObject : null;
        }

        //=========================================================================//
        //==== PROCESSES ==========================================================//

        protected override IEnumerator Load(ProcessResult result)
        {
            // A null prefab leaves success false, so the load reports failure and the status
            // returns to NotLoaded.
            if (prefab != null)
            {
                instance = Instantiate(prefab);

                Transform t = instance.transform;
                // worldPositionStays false, then Reset, places the instance at this loader's local
                // origin.
                t.SetParent(transform, false);
                t.Reset();

                result.success = true;
            }

            yield break;
        }

        protected override IEnumerator Unload(ProcessResult result)
        {
            // Unloading with no instance still succeeds.
            if (instance != null) Destroy(instance);

            result.success = true;

            yield break;
        }

        //=========================================================================//
        //==== EDITOR =============================================================//

        void OnDrawGizmos()
        {
            // While loaded the real instance is visible, so the preview gizmo is hidden.
            if (Status == LoadStatus.Loaded) return;

            Gizmos.color = gizmoColor;

            GizmosUtils.DrawPrefab(transform, prefab, wireGizmo);
        }

        void OnDrawGizmosSelected()
        {
            if (Status == LoadStatus.Loaded) return;

            Gizmos.color = selectedGizmoColor;

            GizmosUtils.DrawPrefab(transform, prefab, wireGizmo);
        }
    }
}
