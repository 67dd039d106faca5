using UnityEngine;

namespace Pulp
{
    /// <summary>
    /// A PrefabPlaceHolder is a temporary GameObject that is 
    /// designed to keep an existing reference of a given transform
    /// and create a Prefab that will replace it later.
    /// 
    /// This script allow to reserve a place in our scene for an existing object
    /// that will be created later (like the a connexion table for example).
    /// </summary>
    public class PrefabPlaceHolder : MonoBehaviour
    {
        /// <summary>
        /// The prefab we will instantiate as a replacement
        /// </summary>
        [Header("Parameters")]
        public GameObject prefab;
        /// <summary>
        /// When the scene starts do we automatically replace this placeholder with the associated prefab?
        /// </summary>
        public bool replaceOnStart = true;

        [Header("Events")]
        /// <summary>
        /// Events called when we successfully replaced this placeholder with the associated prefab
        /// </summary>
        public GameObjectEvent onReplaced = new GameObjectEvent();

        /// <summary>
        /// The prefab this placeholder is linked to.
        /// </summary>
        public GameObject Prefab
        {
            get { return prefab; }
            set { prefab = value; }
        }

        // Use this for initialization
        void Start()
        {
            // When false, the placeholder stays in the scene until Replace is called.
            if (replaceOnStart)
            {
                Replace();
            }
        }

        /// <summary>
        /// Replace this placeholder by its associated prefab, at the same world position.
        /// </summary>
        public void Replace()
        {
            // prefab must be set, since Instantiate throws on a null original.
            GameObject go = GameObject.Instantiate(prefab);
            // Keeps the placeholder's name so lookups by name find the replacement.
            go.name = this.name;
            TransformUtils.CopyTransform(this.transform, go.transform);
            // Listeners run before the placeholder is destroyed, and Destroy is deferred, so the
            // placeholder still exists for the rest of this frame.
            onReplaced.Invoke(go);
            Object.Destroy(this.gameObject);
        }



        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            GizmosUtils.DrawWirePrefab(transform, prefab);
        }
    }
}
