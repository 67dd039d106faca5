/*
 * Copies the transform's world position, world rotation and local scale into public fields and
 * later writes them back, raising an event with the transform after each save or load.
 */
using UnityEngine;

namespace Pulp
{
    public class TransformMemory : MonoBehaviour
    {
        [Header("Setup")]
        public bool saveValuesOnStart;

        [Header("Config")]
        public Vector3 position = new Vector3();
        public Quaternion rotation = new Quaternion();
        public Vector3 localScale = Vector3.one;

        [Header("Events")]
        public TransformEvent onPositionSaved = new TransformEvent();
        public TransformEvent onPositionLoaded = new TransformEvent();

        public void Save()
        {
            position = transform.position;
            rotation = transform.rotation;
            localScale = transform.localScale;
            onPositionSaved.Invoke(transform);
        }

        public void Load()
        {
            transform.position = position;
            transform.rotation = rotation;
            transform.localScale = localScale;
            onPositionLoaded.Invoke(transform);
        }

        /// <summary>
        /// With saveValuesOnStart, the state the object has at Start replaces any values set in the
        /// inspector.
        /// </summary>
        void Start()
        {
            if (saveValuesOnStart) { Save(); }
        }
    }
}
