/*
 * Moves the object to a stored world position in every LateUpdate, in edit mode too, overriding
 * any move made earlier in that frame.
 */
using UnityEngine;

namespace Pulp
{
    [ExecuteInEditMode]
    public class ForceWorldPosition : MonoBehaviour
    {
        [SerializeField] Vector3 worldPosition;
        public Vector3 WorldPosition { get { return worldPosition; } set { worldPosition = value; } }

        Transform t;

        void Awake ()
        {
            t = transform;
        }

        void LateUpdate ()
        {
            t.position = worldPosition;
        }
    }
}
