/*
 * Polls Camera.main in LateUpdate and raises onMainCameraChange whenever it differs from the last
 * seen camera; because that starts null, the first frame with a main camera fires.
 */
using UnityEngine;

namespace Pulp {
    public class MainCameraListener : MonoBehaviour
    {
        Camera currentMainCam;

        public CameraEvent onMainCameraChange = new CameraEvent();

        void LateUpdate()
        {
            if (Camera.main != currentMainCam) {
                currentMainCam = Camera.main;
                onMainCameraChange.Invoke(currentMainCam);
            }
        }
    }
}
