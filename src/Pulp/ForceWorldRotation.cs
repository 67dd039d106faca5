/*
 * Sets the object's world rotation from stored Euler angles in every LateUpdate, in edit mode too,
 * overriding rotations applied earlier in the frame.
 */
using UnityEngine;

namespace Pulp
{
    [ExecuteInEditMode]
    public class ForceWorldRotation : MonoBehaviour
    {
        [SerializeField] Vector3 worldRotation;
        public Vector3 WorldRotation { get { return worldRotation; } set { worldRotation = value; } }

        Transform t;

        void Awake ()
        {
            t = transform;
        }

        void LateUpdate ()
        {
            t.eulerAngles = worldRotation;
        }
    }
}
