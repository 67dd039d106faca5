/*
 * Pinch zoom for the render camera while a machine is zoomed. Zooming is enabled only in frames
 * where MachineManager reports MoveCameraCoroutine. With exactly two touches, it measures how the
 * finger spread changed and lerps the camera toward a destination. Spreading aims along the ray
 * under the fingers' previous midpoint, stopping short of the selected product or machine;
 * pinching aims at MachineManager's CameraGoTo. Start waits for Camera_Manager and its render
 * camera, then caches them and rescales the speeds to the screen's physical width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZoomController : MonoBehaviour
{
    [Range(0f, 1f)]
    [SerializeField] private float speedZoomProduit;
    [Range(0f, 1f)]
    [SerializeField] private float speedZoomMachine;
    [Range(0f, 10f)]
    [SerializeField] private float speedZoomProduitPC;
    [Range(0f, 10f)]
    [SerializeField] private float speedZoomMachinePC;
    [SerializeField] private float minDistanceProduit;
    [SerializeField] private float minDistanceMachine;

    private Transform cameraRender;
    private Vector3 defaultPoint = Vector3.zero;
    /// <summary>
    /// The reference width that ResetSpeedZoom divides by the screen's width in inches.
    /// </summary>
    private float defaultSize = 8.2917f;

    private MachineManager machineManager;
    private bool enableZoomIn = false;

    public float defaultMinDistValue = 0.8f;

    /// <summary>
    /// Update reads cameraRender and machineManager, which stay null until this wait ends.
    /// </summary>
    IEnumerator Start ()
    {
        while (Camera_Manager.instance == null || Camera_Manager.instance.cameraRender == null)
            yield return null;

        ResetSpeedZoom();
        
        cameraRender = Camera_Manager.instance.cameraRender.transform;
        machineManager = MachineManager.instance;
    }

	private void OnEnable()
	{
        enableZoomIn = false;
    }

	private void OnDisable()
    {
        enableZoomIn = false;
    }

	void Update ()
    {
        CheckEnableZoom();

        if (enableZoomIn)
        {
            ResetMinDistProduit();
            ZoomInOut();
        }
    }

    void ZoomInOut()
    {
        //Mobile
        if (Input.touchCount == 2 && machineManager.MachineZoom)
        {
            machineManager.StopCameraMove();
            // Store both touches
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            Vector3 dest = machineManager.CameraGoTo;
            if (deltaMagnitudeDiff < 0)
            {
                // Product values are used only when ProduitZoom is also true. The product minimum
                // is OffsetCamera * defaultMinDistValue * customMinDistProduit, so 2 * 0.8 * 1
                // gives 1.6.
                float minDist = machineManager.ProduitZoom ? machineManager.SelectedProduitBehaviour.OffsetCamera * defaultMinDistValue * machineManager.SelectedProduitBehaviour.customMinDistProduit : minDistanceMachine;
                Vector3 target = machineManager.ProduitZoom ? machineManager.SelectedProduitBehaviour.transform.position : machineManager.SelectedMachineBehaviour.transform.position;

                Vector3 positionInbetween = (Vector3)((touchZeroPrevPos + touchOnePrevPos) / 2f);
                Ray ray = Camera_Manager.instance.cameraRender.ScreenPointToRay(positionInbetween);

                // The camera aims along the midpoint ray for the distance to the target minus the
                // minimum. If CameraGoTo is 5 units from the target and minDist is 1.6, the
                // destination lies 3.4 units along the ray.
                dest = machineManager.CameraGoTo + ray.direction * ( Vector3.Distance(machineManager.CameraGoTo, target) - minDist );
            }
            // The clamp is asymmetric: spreading contributes at most 8 to the lerp factor and
            // pinching at most 5. A change of -20 becomes 8.
            deltaMagnitudeDiff = Mathf.Clamp(deltaMagnitudeDiff, -8f, 5f);

            float speedZoom = machineManager.ProduitZoom ? speedZoomProduit : speedZoomMachine;

            // Fingers that do not move give a difference of 0, so the lerp factor is 0 and the
            // camera stays put.
            ZoomTo(dest, Mathf.Abs(deltaMagnitudeDiff), speedZoom);

        }
    }

    void ZoomTo(Vector3 dest, float delta, float speedZoom)
    {
        // The lerp factor is deltaTime * delta * speedZoom and is clamped to 1 by Lerp, so faster
        // finger motion closes more of the remaining gap per frame.
        cameraRender.position = Vector3.Lerp(cameraRender.position, dest, Time.deltaTime * delta * speedZoom);
    }

    void ResetSpeedZoom()
    {
        // Screen width in inches. A 1080-pixel screen at 270 dpi gives 4, so a machine speed of
        // 0.5 becomes 8.2917 * 0.5 / 4 ≈ 1.04, and narrower screens zoom faster.
        float refWidth = Screen.width / Screen.dpi ;
        // This overwrites the serialized speeds once, so the rescaled values can exceed their
        // inspector range.
        speedZoomMachine = defaultSize * speedZoomMachine / refWidth;
        speedZoomProduit = defaultSize * speedZoomProduit / refWidth;
    }

    void ResetMinDistProduit()
    {

        minDistanceProduit = MachineManager.instance.customMinDistProduit;
    }

    void CheckEnableZoom()
    {
        if (MachineManager.instance.MoveCameraCoroutine)
        {
            enableZoomIn = true;
        }
        else
            enableZoomIn = false;
    }
}
