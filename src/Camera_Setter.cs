/*
 * Registers this GameObject's camera with Camera_Manager under the slot chosen in cameraType.
 */
using UnityEngine;

public class Camera_Setter : MonoBehaviour 
{
    public CameraType cameraType;

    void OnEnable () 
    {
        Camera cam = gameObject.GetComponent<Camera>();

        // The method name is "Set" plus the enum value's name, so a value matching a
        // Camera_Manager method name such as SetCameraShadow reaches it. Other names are ignored
        // because of DontRequireReceiver. This needs Camera_Manager.instance to be assigned
        // already by its Awake.
        Camera_Manager.instance.SendMessage("Set" + cameraType.ToString(), cam, SendMessageOptions.DontRequireReceiver);
    }


}
