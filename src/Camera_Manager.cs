/*
 * Holds the shared render, shadow and canvas cameras, which Camera_Setter registers by name, and
 * reports whether the render camera has moved. CamAsChanged compares position, Euler angles and
 * field of view with a stored snapshot, refreshing that snapshot whenever it reports a change.
 */
using UnityEngine;

public class Camera_Manager : MonoBehaviour 
{
    public static Camera_Manager instance;

    public GameObject cameraRenderPrefab;
    [ReadOnly]
    public Camera cameraRender;
    [ReadOnly]
    public Transform cameraRenderTrans;

    [ReadOnly]
    public Camera cameraShadow;

    [ReadOnly]
    public Camera cameraCanvas;

    [ReadOnly]
    public bool camAsChanged;


    [ReadOnly]
    public Vector3 oldCamPos;
    [ReadOnly]
    public Vector3 oldCamRot;
    [ReadOnly]
    public float oldFOV;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Takes a snapshot of the camera's initial pose here, so the first CamAsChanged call reports a
    /// change only if the camera moved after registration.
    /// </summary>
    public void SetCameraRender(Camera inputCam)
    {
        cameraRender = inputCam;
        cameraRenderTrans = cameraRender.transform;

        oldCamPos = cameraRenderTrans.position;
        oldCamRot = cameraRenderTrans.eulerAngles;
        oldFOV = cameraRender.fieldOfView;
    }

    public void SetCameraShadow(Camera inputCam)
    {
        cameraShadow = inputCam;
    }

    public void SetCameraCanvas(Camera inputCam)
    {
        cameraCanvas = inputCam;
    }

    public bool CamAsChanged()
    {
        Vector3 newCamPos = cameraRenderTrans.position;
        Vector3 newCamRot = cameraRenderTrans.eulerAngles;
        float newFOV = cameraRender.fieldOfView;



        // Updating the snapshot inside this branch makes each change reported once: a second call
        // with no further movement returns false.
        if (!Maths.instance.V3Equal(newCamPos, oldCamPos) || !Maths.instance.V3Equal(newCamRot, oldCamRot) || !Maths.instance.FloatEqual(newFOV, oldFOV))
        {
            oldCamPos = newCamPos;
            oldCamRot = newCamRot;
            oldFOV = newFOV;

            camAsChanged = true;
            return true;
        }
        else
        {
            camAsChanged = false;
            return false;
        }
        
    }
}
