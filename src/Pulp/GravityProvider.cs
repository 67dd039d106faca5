/*
 * Estimates the gravity direction from the gyroscope when the device supports one, otherwise from
 * the accelerometer, smoothing each reading into a stored vector every frame. Start enables the
 * gyroscope, so before it runs the accelerometer factor is used.
 */
using UnityEngine;

namespace Pulp 
{
    public class GravityProvider : DefaultableBehaviour<GravityProvider> 
    {

        // Parameters
        [Header("Lerp Factors")]
        [SerializeField, Range(0, 1)] float gyroLerpFactor = .9f;
        [SerializeField, Range(0, 1)] float accelerometerLerpFactor = .25f;

        // State
        private Gyroscope gyro = null;
        private Vector3 gravity = Vector3.down;

        // Properties
        public static Vector3 DefaultGravity 
        {
            get 
            {
                var defaultInstance = DefaultableBehaviour<GravityProvider>.Default;
                // Without a default instance this returns a raw, unsmoothed reading normalized to
                // unit length, while an instance's Gravity is not normalized.
                return (defaultInstance != null) ? defaultInstance.Gravity : GetInputGravity(Input.gyro).normalized;
            }
        }

        public float LerpFactor 
        {
            get { return gyro != null ? gyroLerpFactor : accelerometerLerpFactor; }
            set 
            {
                if (gyro != null) GyroLerpFactor = value;
                else AccelerometerLerpFactor = value;
            }
        }

        public float GyroLerpFactor 
        {
            get { return gyroLerpFactor; }
            set { gyroLerpFactor = Mathf.Clamp01(value); }
        }

        public float AccelerometerLerpFactor 
        {
            get { return accelerometerLerpFactor; }
            set { accelerometerLerpFactor = Mathf.Clamp01(value); }
        }

        public Vector3 Gravity { get { return gravity; } }

        // Service methods

        static Vector3 GetInputGravity(Gyroscope gyro) 
        {
            var v = (gyro != null && gyro.enabled) ? gyro.gravity : Input.acceleration;
            v.z *= -1;
            return v;
        }

        void Start() 
        {
            if (SystemInfo.supportsGyroscope) 
            {
                gyro = Input.gyro;
                gyro.enabled = true;
            }
        }

        void Update() 
        {
            var l = GetInputGravity(gyro);
            if (l.sqrMagnitude > .001f)
            {
                // Readings shorter than about 0.03 are skipped; otherwise gravity moves a fixed
                // fraction per frame, e.g. factor 0.25 from (0,-1,0) toward (1,0,0) gives
                // (0.25,-0.75,0).
                gravity = Vector3.Lerp(gravity, l, LerpFactor);
            }
        }
    }
}
