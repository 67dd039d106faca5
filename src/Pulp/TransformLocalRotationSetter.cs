/*
 * Wraps the transform's local rotation in properties, as a quaternion, as a whole Euler vector, or
 * as one Euler axis at a time.
 */
using UnityEngine;

namespace Pulp
{
    public class TransformLocalRotationSetter : MonoBehaviour
    {
        public float X { get { return GetEuler(0); } set { SetEuler(0, value); } }
        public float Y { get { return GetEuler(1); } set { SetEuler(1, value); } }
        public float Z { get { return GetEuler(2); } set { SetEuler(2, value); } }

        public Vector3 Euler { get { return transform.localEulerAngles; } set { transform.localEulerAngles = value; } }
        public Quaternion Value { get { return transform.localRotation; } set { transform.localRotation = value; } }

        float GetEuler (int axis)
        {
            return transform.localEulerAngles[axis];
        }

        /// <summary>
        /// Reads all three local Euler angles, replaces one axis (0 = X, 1 = Y, 2 = Z) and writes
        /// the whole vector back, because a single angle cannot be assigned on its own.
        /// </summary>
        void SetEuler (int axis, float value)
        {
            var t = transform;
            var euler = t.localEulerAngles;
            euler[axis] = value;
            t.localEulerAngles = euler;
        }
    }
}
