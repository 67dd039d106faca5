/*
 * Drives the carousel view. It lays the machine prefabs out evenly on a circle and rotates that
 * circle with a coroutine. It moves the camera between three views: carousel, machine zoom and
 * product zoom. zoomMachine and zoomProduit record the view, and the ZoomOn and Return methods
 * switch UI, drag target, auto-rotation, popup and camera path together. rotateCoroutine and
 * moveCameraCoroutine hold the running animations, so a new move stops the previous one first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MachineManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other objects can read it from their Start.
    /// </summary>
    public static MachineManager instance;

    public MachineBehaviour[] machines;
    public Transform machinesParent;

    public Transform theCircle;
    public GameObject theCircleMesh;
    public GameObject selectionTrigger;
    /// <summary>
    /// Radius of the machine ring; also used to place the selection trigger on the ring.
    /// </summary>
    public float distToCenter = 8.3f;
    public float rotateSpeed = 4f;
    public float machineScreenRotateSpeed = 2.5f;
    public float produitScreenRotateSpeed = 1f;
    public float circleScreenRotateSpeed = 0.5f;
    public float zoomSpeed = 5f;


    public float angleOffsetStart = 120;
    public Vector3 cameraStartPostion = new Vector3(0.5f, 16f, -44.2f);
    public Vector3 cameraStartRotation = new Vector3(29, 0, 0);
    public Vector3 cameraZoomMachineRotation = new Vector3(40, 0, 0);
    public Vector3 cameraZoomProduitPosition = new Vector3(1.32f, 1.6f, -30.5f);
    public Vector3 cameraZoomProduitRotation = new Vector3(20, 0, 0);
    public Vector3 selectionTriggerPosition = new Vector3(0f, 0f, -35f);
    public Vector3 machineRotationOnEnter = Vector3.zero;
    public Image returnButton;
    public Sprite returnSprite;
    public bool showLink;
    public float offsetFactorProduit = 1;
    public float customMinDistProduit = 0.8f;

    //Canvas MainMenu Level
    public CanvasController canvasController;

    public Button btnReturnMainMenu;

    private Transform CameraTransform;
    private PopupInfo popupInfo;
    private MachineBehaviour[] machinesBehaviour;
    private MachineBehaviour selectedMachineBehaviour;
    private ProduitMonobehaviour selectedProduitBehaviour;


    /// <summary>
    /// Handles of the running animations; each is null when idle and is cleared when its coroutine
    /// finishes or is stopped.
    /// </summary>
    private IEnumerator rotateCoroutine;
    private IEnumerator moveCameraCoroutine;

    private bool zoomMachine;
    private bool zoomProduit;
    private float currentRotateSpeed;
    private Vector3 rotateTo;
    private Vector3 cameraGoTo;
    private Quaternion cameraRotateTo;
    private bool lockOnMachine;
    private bool lockOnPorduit;
    private bool lockOnCarousel;

    public AnimationCurve curve;

    public Vector3 CameraGoTo { get => cameraGoTo; }
    public bool MachineZoom { get => zoomMachine; }
    public bool ProduitZoom { get => zoomProduit; }
    public MachineBehaviour SelectedMachineBehaviour { get => selectedMachineBehaviour; set => selectedMachineBehaviour = value; }
    public ProduitMonobehaviour SelectedProduitBehaviour { get => selectedProduitBehaviour;}
    /// <summary>
    /// Reports true when no camera move is running.
    /// </summary>
    public bool MoveCameraCoroutine { get => moveCameraCoroutine == null; }
    public float distanceCam;
    public float distanceCamProduit;

    /// <summary>
    /// Runs after Update, so the fixed machine heading set here overrides any rotation inherited
    /// from the circle during the frame.
    /// </summary>
    private void LateUpdate()
    {
        RotateMachinesInFrontOfCamera();
    }

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Even spacing: with 6 machines theta is 60, so machine 1 sits at (8.3,0,0) turned 60°
        // about Y, about (4.15, 0, -7.19) locally. At least one machine is needed, since
        // machinesBehaviour[0] is read.
        float theta = 360f / machines.Length;
        machinesBehaviour = new MachineBehaviour[machines.Length];
        for (int i = 0; i < machines.Length; i++)
        {
            Vector3 normal = new Vector3(distToCenter, 0, 0);
            Vector3 rotation = new Vector3(0, theta * i, 0);

            Vector3 pointRotated = Quaternion.Euler(rotation) * normal;
            MachineBehaviour machine = Instantiate(machines[i], machinesParent);
            machine.transform.localPosition = pointRotated;

            // Each machine keeps its angle on the ring, which the rotate methods use to aim the
            // circle.
            machine.Init(theta * i);
            machinesBehaviour[i] = machine;
        }
        if(selectedMachineBehaviour == null)
        {
            SelectedMachineBehaviour = machinesBehaviour[0];
        }
        selectionTrigger = GameObject.Find("SelectionTrigger");
        // Puts the trigger on the ring at the side facing the camera, so the machine turned there
        // fires OnTriggerEnter and becomes selected.
        selectionTrigger.transform.position = new Vector3(0f, 0f, -distToCenter);

        popupInfo = UI_Manager.instance.popupInfo;
        UI_Manager.instance.StartConfigurator();
        CameraTransform = Camera_Manager.instance.cameraRender.transform;

        //Rotation auto du carousel
        DragController.instance.SetObjectToRotateYaxis(false);
        theCircle.GetComponent<AutoRotation>().StartRotation();

        Camera cam = Camera_Manager.instance.cameraRender;
        // Sets the outline strength on the blend material to full at start.
        cam.GetComponent<ELBELIA_Blend_Rt>().mat.SetFloat("_OutlineAlpha", 1);

        btnReturnMainMenu.onClick.AddListener(OnClickMainMenu);

        ZenlevikAnalytics.CreateSession();
    }

    /// <summary>
    /// Eases the circle toward rotateTo. Each frame covers rotateSpeed*deltaTime of the remaining
    /// angle (4 * 0.0167 ≈ 6.7% at 60 fps). It stops within 0.1° and then snaps to the exact angle.
    /// </summary>
    IEnumerator RotateCircle()
    {
        // The popup is hidden as soon as the circle starts turning.
        ActivePopupInfo(false);
        while (Quaternion.Angle(theCircle.rotation, Quaternion.Euler(rotateTo)) > 0.1f)
        {
            theCircle.rotation = Quaternion.Lerp(theCircle.rotation, Quaternion.Euler(rotateTo.x, rotateTo.y, rotateTo.z), rotateSpeed * Time.deltaTime);
            yield return null;
        }
        theCircle.eulerAngles = rotateTo;

        rotateCoroutine = null;
    }

    /// <summary>
    /// Moves and turns the camera toward cameraGoTo and cameraRotateTo with the same easing.
    /// Position uses zoomSpeed and rotation uses rotateSpeed, so the two can finish at different
    /// times. The loop ends on distance alone (0.01 units) and then snaps both.
    /// </summary>
    IEnumerator MoveCameraTo()
    {
        while (Vector3.Distance(CameraTransform.position, cameraGoTo) > 0.01f)
        {
            CameraTransform.rotation = Quaternion.Slerp(CameraTransform.rotation, cameraRotateTo, rotateSpeed * Time.deltaTime);
            CameraTransform.position = Vector3.Lerp(CameraTransform.position, cameraGoTo, zoomSpeed * Time.deltaTime);
            yield return null;
        }
        CameraTransform.rotation = cameraRotateTo;
        CameraTransform.position = cameraGoTo;

        // When the move ends back on the carousel, the popup stays hidden.
        if (!zoomMachine)
        {
            ActivePopupInfo(false);
        }
        moveCameraCoroutine = null;
    }

    /// <summary>
    /// Hides or shows the ring mesh and every machine except the selected one, which stays visible
    /// in either case.
    /// </summary>
    void ActiveMachines(bool enable)
    {
        theCircleMesh.SetActive(enable);
        for (int i = 0; i < machinesBehaviour.Length; i++)
        {
            if (machinesBehaviour[i] != selectedMachineBehaviour)
            {
                machinesBehaviour[i].gameObject.SetActive(enable);
            }
        }
    }

    /// <summary>
    /// Picks the machine whose ring angle is nearest the current yaw, with wrap-around through
    /// DeltaAngle. For example, at yaw 350 with machines at 0 and 60, the deltas are 10 and 70, so
    /// 0 wins.
    /// </summary>
    public void RotateToClosestMachine()
    {
        float currentRotate = theCircle.localEulerAngles.y;
        float dist = 360;
        float angle = 0;
        for (int i = 0; i < machinesBehaviour.Length; i++)
        {
            float a = Mathf.DeltaAngle(currentRotate, machinesBehaviour[i].AnglePosition);
            if (Mathf.Abs(a) < dist)
            {
                dist = Mathf.Abs(a);
                angle = machinesBehaviour[i].AnglePosition;
            }
        }
        // A nearest angle of 0 from a yaw above 180 becomes 360, so rotateTo, which is written
        // back as Euler angles at the end, stays next to the current yaw.
        if (angle == 0 && currentRotate > 180)
        {
            angle = 360;
        }

        currentRotateSpeed = rotateSpeed;
        rotateTo = new Vector3(0, angle, 0);
        ResetRotate();
        rotateCoroutine = RotateCircle();
        StartCoroutine(rotateCoroutine);
    }

    /// <summary>
    /// Ignored while zoomed. Otherwise it stops auto-rotation and turns the circle so the machine
    /// faces the front.
    /// </summary>
    public void RotateToMachine(MachineBehaviour machine)
    {
        if (zoomMachine) return;

        theCircle.GetComponent<AutoRotation>().StopRotation();

        float currentRotate = theCircle.localEulerAngles.y;

        float angle;
        // Negative of the machine's ring angle, wrapped into 0–360: a machine placed at 60 needs
        // the circle at 300.
        angle = 360 - machine.AnglePosition;
        
        // The signed shortest difference only sets the sign of currentRotateSpeed. The coroutine
        // itself moves along the quaternion path.
        float diff = Mathf.DeltaAngle(currentRotate, angle);
        if (diff < 0)
        {
            currentRotateSpeed = -rotateSpeed;
        }
        else
        {
            currentRotateSpeed = rotateSpeed;
        }

        rotateTo = new Vector3(0, angle, 0);

        // Stops any rotation already running before a new one starts, so two coroutines never
        // drive the circle at once.
        ResetRotate();
        rotateCoroutine = RotateCircle();
        StartCoroutine(rotateCoroutine);
    }

    public void ResetRotate()
    {
        if (rotateCoroutine != null)
        {
            StopCoroutine(rotateCoroutine);
            rotateCoroutine = null;
        }
    }

    public void StopCameraMove()
    {
        if (moveCameraCoroutine != null)
        {
            StopCoroutine(moveCameraCoroutine);
            moveCameraCoroutine = null;
        }
    }

    /// <summary>
    /// Enters the machine view. Clicking a machine that is in the trigger while the circle still
    /// auto-rotates only aligns the circle to it, and a second click does the zoom.
    /// </summary>
    public void ZoomOnMachine()
    {
        if (selectedMachineBehaviour.Selected && theCircle.GetComponent<AutoRotation>().Rotate)
        {
            RotateToMachine(selectedMachineBehaviour);
            return;
        }

        AutoRotationManager.instance.StopWaiting();
        activeOutlineOnProduct(true);
        StopCameraMove();
        UI_Manager.instance.arrowCircle.gameObject.SetActive(false);
        UI_Manager.instance.selectMachine.SetActive(false);

        UI_Manager.instance.arrow180.gameObject.SetActive(true);

        zoomMachine = true;
        zoomProduit = false;
        // zoomMachine is set first because the popup's content depends on the current view flags.
        ActivePopupInfo(true);
        selectedMachineBehaviour.ZoomOn(true);
        ActiveMachines(false);

        UI_Manager.instance.returnButton.gameObject.SetActive(true);

        DragController.instance.SetObjectToRotateYaxis(false);
        DragController.instance.targetToRotate = selectedMachineBehaviour.transform;

        selectedMachineBehaviour.GetComponent<AutoRotation>().StartRotation();

        // Position must be computed first: GetCameraRotation aims from cameraGoTo.
        cameraGoTo = GetCameraPosition(selectedMachineBehaviour);
        cameraRotateTo = GetCameraRotation(selectedMachineBehaviour);
        moveCameraCoroutine = MoveCameraTo();
        StartCoroutine(moveCameraCoroutine);

        canvasController.OffsetCanvasRT();

        btnReturnMainMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enters the product view. SelectProduit must have set selectedProduitBehaviour first, since
    /// its parent and components are read here.
    /// </summary>
    public void ZoomOnProduit()
    {
        StopCameraMove();
        zoomProduit = true;
        zoomMachine = true;
        ActivePopupInfo(true);
        activeOutlineOnProduct(false);

        AutoRotationManager.instance.StopWaiting();
        selectedMachineBehaviour.GetComponent<MachineShadow>().EnableShadowMachine(false);
        selectedMachineBehaviour.mesh.SetActive(false);
        
        // Hides the sibling product groups but keeps the group holding the chosen product.
        selectedMachineBehaviour.ActiveProduits(false, selectedProduitBehaviour.transform.parent.gameObject);
        selectedProduitBehaviour.ZoomOn(true);

        UI_Manager.instance.arrow180.gameObject.SetActive(false);
        UI_Manager.instance.arrow360.gameObject.SetActive(true);

        if (selectedMachineBehaviour.returnSprite != null)
        {
            returnButton.sprite = selectedMachineBehaviour.returnSprite;
        }

        DragController.instance.SetObjectToRotateYaxis(true);

        UI_Manager.instance.returnButton.gameObject.SetActive(true);

        DragController.instance.targetToRotate = selectedProduitBehaviour.transform;

        selectedProduitBehaviour.GetComponent<AutoRotation>().StartRotation();

        // Same order as in ZoomOnMachine: the rotation aims from the new cameraGoTo.
        cameraGoTo = GetCameraPosition(selectedProduitBehaviour);
        cameraRotateTo = GetCameraRotation(selectedProduitBehaviour);
        moveCameraCoroutine = MoveCameraTo();

        StartCoroutine(moveCameraCoroutine);
    }


    void Update()
    {
        DisplayMachineName();
    }

    /// <summary>
    /// Leaves any zoom and returns to the carousel. It restores the machine's start rotation, hands
    /// dragging back to the circle, and moves the camera to its start pose.
    /// </summary>
    public void ReturnOnCircle()
    {
        StopCameraMove();
        ResetCanvas();
        zoomMachine = false;
        zoomProduit = false;
        ActivePopupInfo(false);
        ActiveMachines(true);

        selectedMachineBehaviour.transform.localEulerAngles = selectedMachineBehaviour.StartRotationMachine;
        selectedMachineBehaviour.ZoomOn(false);
        selectedMachineBehaviour.GetComponent<AutoRotation>().StopRotation();

        AutoRotationManager.instance.StartWaiting();

        UI_Manager.instance.arrowCircle.gameObject.SetActive(true);
        UI_Manager.instance.selectMachine.SetActive(true);
        UI_Manager.instance.arrow180.gameObject.SetActive(false);
        UI_Manager.instance.returnButton.gameObject.SetActive(false);

        DragController.instance.SetObjectToRotateYaxis(false);
        DragController.instance.StopInertie();
        DragController.instance.targetToRotate = theCircle;

        cameraRotateTo = Quaternion.Euler(cameraStartRotation);
        cameraGoTo = cameraStartPostion;
        moveCameraCoroutine = MoveCameraTo();
        StartCoroutine(moveCameraCoroutine);

        canvasController.ResetCanvasRT();

        // When the carousel is locked the main menu button stays hidden.
        btnReturnMainMenu.gameObject.SetActive(!lockOnCarousel);
    }

    /// <summary>
    /// Goes back from product view to machine view. It needs a selected product, since that
    /// product's parent group and components are restored here.
    /// </summary>
    public void ReturnOnMachine()
    {
        StopCameraMove();
        ResetCanvas();
        zoomProduit = false;
        zoomMachine = true;
        ActivePopupInfo(true);
        selectedProduitBehaviour.ZoomOn(false);

        activeOutlineOnProduct(true);

        selectedMachineBehaviour.GetComponent<MachineShadow>().EnableShadowMachine(true);

        UI_Manager.instance.arrow360.gameObject.SetActive(false);
        UI_Manager.instance.arrow180.gameObject.SetActive(true);

        AutoRotationManager.instance.StartWaiting();

        // With the machine locked, the return button is hidden, because there is no carousel to go
        // back to.
        if (lockOnMachine)
        {
            UI_Manager.instance.returnButton.gameObject.SetActive(false);
        }

        if (returnSprite != null)
        {
            returnButton.sprite = returnSprite;
        }

        selectedMachineBehaviour.mesh.SetActive(true);
        selectedMachineBehaviour.ActiveProduits(true, selectedProduitBehaviour.transform.parent.gameObject);
        selectedProduitBehaviour.GetComponent<AutoRotation>().StopRotation();

        DragController.instance.SetObjectToRotateYaxis(false);
        DragController.instance.StopInertie();
        DragController.instance.targetToRotate = selectedMachineBehaviour.transform;

        cameraGoTo = GetCameraPosition(selectedMachineBehaviour);
        cameraRotateTo = GetCameraRotation(selectedMachineBehaviour);
        moveCameraCoroutine = MoveCameraTo();

        StartCoroutine(moveCameraCoroutine);
    }

    public void StopRotation()
    {
        theCircle.GetComponent<AutoRotation>().StopRotation();
        if (selectedMachineBehaviour != null)
        {
            selectedMachineBehaviour.GetComponent<AutoRotation>().StopRotation();
        }
        if(selectedProduitBehaviour != null)
        {
            selectedProduitBehaviour.GetComponent<AutoRotation>().StopRotation();
        }
    }

    /// <summary>
    /// Null is ignored, so a machine leaving the trigger does not clear the current selection.
    /// </summary>
    public void SelectMachine(MachineBehaviour machBehaviour)
    {
        if (machBehaviour != null)
        {
            SelectedMachineBehaviour = machBehaviour;
        }
    }

    /// <summary>
    /// Stops the machine's own spin before the product becomes the zoom target.
    /// </summary>
    public void SelectProduit(ProduitMonobehaviour produit)
    {
        selectedMachineBehaviour.GetComponent<AutoRotation>().StopRotation();
        selectedProduitBehaviour = produit;
    }

    public void ResetCanvas()
    {
        if (!zoomMachine || zoomProduit) return;
    }

    public void LockOnProduit(bool locked)
    {
        lockOnPorduit = locked;
    }

    public void LockOnMachine(bool locked)
    {
        lockOnMachine = locked;
    }
    public void LockOnCarousel(bool locked)
    {
        lockOnCarousel = locked;
    }

    /// <summary>
    /// Fills and shows the popup for the current view, or hides it. Its zoom event is wired to
    /// ZoomOnProduit in product view and to ZoomOnMachine otherwise. Hiding detaches both handlers.
    /// </summary>
    public void ActivePopupInfo(bool enable)
    {
        if (enable)
        {
            popupInfo.gameObject.SetActive(true);
            // Product view is checked first, because zoomMachine is also true while a product is
            // zoomed.
            if (zoomProduit)
            {
                popupInfo.SetPopup(selectedProduitBehaviour.name, selectedProduitBehaviour.description, selectedProduitBehaviour.url);
                popupInfo.linkButton.gameObject.SetActive(showLink);
                popupInfo.OnZoomClickEvent.AddListener(ZoomOnProduit);
                popupInfo.OnZoomClickEvent.RemoveListener(ZoomOnMachine);
                if (popupInfo.headerImg != null)
                {
                    popupInfo.headerImg.gameObject.SetActive(false);
                }

            }
            else if(zoomMachine)
            {
                popupInfo.SetPopup(selectedMachineBehaviour.machineName, selectedMachineBehaviour.description, null);
                popupInfo.linkButton.gameObject.SetActive(false);
                popupInfo.OnZoomClickEvent.AddListener(ZoomOnMachine);
                popupInfo.OnZoomClickEvent.RemoveListener(ZoomOnProduit);
                // The header image is shown only when the machine has a header sprite; otherwise
                // it is hidden.
                if (popupInfo.headerImg != null && selectedMachineBehaviour.headerSprite != null)
                {
                    popupInfo.headerImg.sprite = selectedMachineBehaviour.headerSprite;
                    popupInfo.headerImg.gameObject.SetActive(true);
                }
                else if(popupInfo.headerImg != null)
                {
                    popupInfo.headerImg.gameObject.SetActive(false);
                }
            }
            else
            {
                popupInfo.OnZoomClickEvent.AddListener(ZoomOnMachine);
            }
        }
        else
        {
            popupInfo.gameObject.SetActive(false);
            popupInfo.OnZoomClickEvent.RemoveListener(ZoomOnProduit);
            popupInfo.OnZoomClickEvent.RemoveListener(ZoomOnMachine);
        }
    }

    /// <summary>
    /// true writes an outline alpha of 1 and false writes 0. Nothing changes until a product has
    /// been selected.
    /// </summary>
    public void activeOutlineOnProduct(bool remove)
    {
        if (!remove)
        {
            if (selectedProduitBehaviour != null)
            {
                Camera cam = Camera_Manager.instance.cameraRender;
                cam.GetComponent<ELBELIA_Blend_Rt>().mat.SetFloat("_OutlineAlpha", 0f);
            }
        }
        else
        {
            if (selectedProduitBehaviour != null)
            {
                Camera cam = Camera_Manager.instance.cameraRender;
                cam.GetComponent<ELBELIA_Blend_Rt>().mat.SetFloat("_OutlineAlpha", 1f);
            }
        }
    }

    public void RotateMachinesInFrontOfCamera()
    {

        if(!zoomMachine && !zoomProduit && machinesBehaviour != null)
        {
            for (int i = 0; i < machinesBehaviour.Length; i++)
            {
                if (machinesBehaviour[i] != null)
                {
                    MachineBehaviour machine = machinesBehaviour[i];
                    // Sets the world rotation, not the local one, so every machine keeps the same
                    // heading however far the circle has turned.
                    machine.transform.rotation = Quaternion.Euler(0, angleOffsetStart, 0);
                }
            }
        }
    }

    private void OnClickMainMenu()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Aims at the machine's collider centre with x forced to 0. It then backs off along the
    /// direction toward the start camera position by distanceCam * offsetCamera, e.g. 10 * 1.5 = 15
    /// units.
    /// </summary>
    public Vector3 GetCameraPosition(MachineBehaviour machine)
    {
        Vector3 pos = machine.transform.position;
        pos.x = 0;
        Vector3 target = pos + machine.BoxCollider.center;
        Vector3 startDir = Vector3.Normalize(cameraStartPostion - target);
        Vector3 newPos = target + (startDir * distanceCam * machine.offsetCamera);
        return newPos;
    }

    /// <summary>
    /// Same as for a machine, but without zeroing x; the distance scale comes from the product's
    /// OffsetCamera.
    /// </summary>
    private Vector3 GetCameraPosition(ProduitMonobehaviour produit)
    {
        Vector3 pos = produit.transform.position + produit.BoxCollider.center;
        Vector3 startDir = Vector3.Normalize(cameraStartPostion - pos);
        Vector3 newPos = pos + (startDir * distanceCamProduit * produit.OffsetCamera);
        return newPos;
    }

    /// <summary>
    /// Uses the same x-zeroed target as GetCameraPosition, so it has to be called after cameraGoTo
    /// holds the new position.
    /// </summary>
    private Quaternion GetCameraRotation(MachineBehaviour machine)
    {
        Vector3 pos = machine.transform.position;
        pos.x = 0;
        return Quaternion.LookRotation(pos + machine.BoxCollider.center - cameraGoTo);
    }

    private Quaternion GetCameraRotation(ProduitMonobehaviour produit)
    {
        return Quaternion.LookRotation(produit.transform.position + produit.BoxCollider.center - cameraGoTo);
    }

    /// <summary>
    /// On the carousel, each name's alpha comes from curve evaluated on how far the machine's world
    /// position points along +Z: from -1 for the side toward the camera to 1 for the far side.
    /// </summary>
    void DisplayMachineName()
    {
        if (!zoomMachine)
        {
            for (int i = machines.Length - 1; i >= 0; i--)
            {
                var dot = Vector3.Dot(machinesBehaviour[i].transform.position.normalized, Vector3.forward);
                if (machinesBehaviour[i].nameText != null)
                {
                    Color c = machinesBehaviour[i].nameText.color;
                    c.a = curve.Evaluate(dot);
                    machinesBehaviour[i].nameText.color = c;
                }
            }
        }
    }
}
