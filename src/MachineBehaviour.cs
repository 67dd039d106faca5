/*
 * One machine on the carousel. MachineManager places it and calls Init, then it forwards clicks
 * and selection-trigger contacts back to the manager. ZoomOn and ActiveProduits switch its
 * colliders, motors, label and product groups between the carousel view and the close-up views.
 */
using UnityEngine;

public class MachineBehaviour : MonoBehaviour
{
    [Header("Machine Parameters")]
    [TextArea]
    public string carouselMachineName;
    [TextArea]
    public string machineName;
    public string url;
    [TextArea]
    public string description;

    [Header("Settings")]
    public GameObject mesh;
    public GameObject moteurs;
    public Sprite headerSprite;
    public Sprite returnSprite;
    public TextMesh nameText;
    public GameObject[] produitsParents;
    [Range(0,2.0f)]
    public float offsetCamera = 1;

    private Vector3 startRotationMachine;

    private MachineManager machineManager;
    private BoxCollider boxCollider;
    private GameObject shadowMachine;

    private bool selected;
    private float anglePosition;

    public BoxCollider BoxCollider { get => boxCollider; }
    public bool Selected { get => selected; }
    public float AnglePosition { get => anglePosition; }
    public Vector3 StartRotationMachine { get => startRotationMachine; set => startRotationMachine = value; }

    /// <summary>
    /// Must run before any click or trigger event, since those read machineManager; the manager
    /// calls it once right after instantiating the machine.
    /// </summary>
    public void Init(float angle)
    {
        machineManager = MachineManager.instance;
        boxCollider = GetComponent<BoxCollider>();

        anglePosition = angle;
        // Recorded so the manager can restore this rotation when returning to the carousel.
        startRotationMachine = transform.localEulerAngles;

        if(moteurs != null)
        {
            moteurs.SetActive(false);
        }

        // The carousel name wins when it is set; otherwise the label falls back to machineName.
        nameText.text = !string.IsNullOrEmpty(carouselMachineName) ? carouselMachineName : machineName;
    }


    /// <summary>
    /// The circle always turns toward this machine (the manager ignores this while zoomed). Only a
    /// machine already inside the selection trigger also zooms in.
    /// </summary>
    public void OnPointerClick()
    {
        if (machineManager != null)
        {
            machineManager.RotateToMachine(this);
            if (selected)
            {
                machineManager.ZoomOnMachine();
                ZenlevikAnalytics.instance.ZoomOn(machineName);
            }
            else
            {
                ZenlevikAnalytics.instance.RotateToMachine(machineName);
            }
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        machineManager.SelectMachine(this);
        selected = true;
    }

    /// <summary>
    /// The manager ignores a null selection, so it keeps the last machine; only this flag records
    /// that the machine has left the trigger.
    /// </summary>
    public void OnTriggerExit(Collider other)
    {
        machineManager.SelectMachine(null);
        selected = false;
    }

    /// <summary>
    /// While zoomed the collider is off and the motors are visible; the floating name is shown only
    /// on the carousel.
    /// </summary>
    public void ZoomOn(bool zoom)
    {
        boxCollider.enabled = !zoom;
        if(moteurs != null)
        {
            moteurs.SetActive(zoom);
        }

        nameText.gameObject.SetActive(!zoom);
    }

    /// <summary>
    /// Toggles every product group except the given one, which stays as it is, e.g. the product
    /// being zoomed on.
    /// </summary>
    public void ActiveProduits(bool enable, GameObject produitSelected)
    {
        for (int i = 0; i < produitsParents.Length; i++)
        {
            if (produitsParents[i] != produitSelected)
            {
                produitsParents[i].SetActive(enable);
            }
        }
    }

}
