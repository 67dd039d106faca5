/*
 * Clickable product on a machine. A click hands it to MachineManager for the product zoom, and
 * ZoomOn switches its collider and restores its start rotation on exit. OffsetCamera gives the
 * camera distance scale, based on the product's scaled collider size when it sits under a
 * PrefabLoader.
 */
using UnityEngine;

public class ProduitMonobehaviour : MonoBehaviour
{
    [TextArea]
    public string name;
    [TextArea(15, 20)]
    public string description;
    public string url;
    public Vector3 cameraDist;

    [Range(0, 5.0f)]
    public float offsetCamera = 1;
    public float customMinDistProduit = 1;

    MachineManager machineManager;
    BoxCollider boxCollider;
    Vector3 startAngle;

    /// <summary>
    /// Parent must exist. Without a PrefabLoader the scale is 1. Otherwise it is the largest scaled
    /// collider side × the manager's offsetFactorProduit × offsetCamera, e.g. 1.2 × 1 × 1.5 = 1.8.
    /// </summary>
    public float OffsetCamera
    {
        get
        {
            PrefabLoader loader = transform.parent.GetComponent<PrefabLoader>();
            if(loader == null)
            {
                return 1;
            }

            float maxOffset = GetMaxBounds() * machineManager.offsetFactorProduit * offsetCamera;
            Debug.Log(maxOffset);
            return maxOffset;
        }
    }
    public BoxCollider BoxCollider { get => boxCollider;}

    // Use this for initialization
    void Start()
    {
        // Clamps before anything reads customMinDistProduit.
        SecureMaxMinDist();
        machineManager = MachineManager.instance;
        boxCollider = GetComponent<BoxCollider>();
        startAngle = transform.localEulerAngles;
    }

    /// <summary>
    /// Multiplies each collider side by the world scale and returns the largest: size (0.4, 0.6,
    /// 0.2) at scale 2 gives 1.2. The collider's enabled state is set back afterwards.
    /// </summary>
    float GetMaxBounds()
    {
        bool activeBool = boxCollider.enabled;
        boxCollider.enabled = true;
        Vector3 size = boxCollider.size;
        size.x *= transform.lossyScale.x;
        size.y *= transform.lossyScale.y;
        size.z *= transform.lossyScale.z;
        boxCollider.enabled = activeBool;

        float max = Mathf.Max(size.x, size.y, size.z);
        Debug.Log("max "+max);

        return max;
    }

    /// <summary>
    /// Order matters: SelectProduit sets the product that ZoomOnProduit then reads.
    /// </summary>
    public void OnPointerClick()
    {
        machineManager.customMinDistProduit = customMinDistProduit;
        machineManager.ResetCanvas();
        machineManager.SelectProduit(this);
        machineManager.ZoomOnProduit();
        ZenlevikAnalytics.instance.ZoomOn(name);
    }

    public void ZoomOn(bool zoom)
    {
        boxCollider.enabled = !zoom;
        if (!zoom)
        {
            transform.localEulerAngles = startAngle;
        }
    }

    /// <summary>
    /// Keeps customMinDistProduit no larger than offsetCamera, e.g. 1 becomes 0.6 when offsetCamera
    /// is 0.6.
    /// </summary>
    public void SecureMaxMinDist()
    {
        if(customMinDistProduit > offsetCamera)
        {
            customMinDistProduit = offsetCamera;
        }
    }

}
