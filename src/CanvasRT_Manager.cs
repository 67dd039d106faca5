/*
 * Turns pointer input on the UI panel that shows the render texture into 3D interaction. Cursor
 * positions are mapped from the panel into render-texture pixels, rays are cast from the render
 * camera, and the object hit gets OnPointerDown, OnPointerClick, OnPointerUp or OnPointerDrag
 * messages. A drag over empty space rotates the view through DragController instead. The
 * objectIsMoving flag, set during a DragController drag, blocks clicks and drag forwarding.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CanvasRT_Manager : MonoBehaviour 
{
    public static CanvasRT_Manager instance;

    [ReadOnly]
    public bool objectIsMoving;
    [ReadOnly]
    public bool isPointerDown;

    [ReadOnly]
    public CanvasRT_Panel canvasRTPanel;

    public float distancePixelsClick = 20;

    private Transform downTrans;
    private Vector2 downLocalPos;

    private Vector3 lastPoint;

	void Awake ()
    {
        instance = this;
	}

    public void SetNewCanvas(CanvasRT_Panel inputCanvasRTPanel)
    {
        canvasRTPanel = inputCanvasRTPanel;

        CanvasRT_Render.instance.SetNewCanvas();
    }

    public void OnPointerDown()
    {
        // Set only when exactly one touch is active. With a mouse and no touches it stays false,
        // which also keeps DragController's drag loop from running.
        if (Input.touchCount == 1)
        {
            isPointerDown = true;
        }
        GetLocalCursor(out downLocalPos);

        Transform trans = GenerateRaycast();

        downTrans = trans;
        if(trans != null)
        {
            trans.SendMessage("OnPointerDown", SendMessageOptions.DontRequireReceiver);

        }
    }

    public void OnPointerUp()
    {
        isPointerDown = false;

        Vector2 upLocalPos;
        GetLocalCursor(out upLocalPos);
        
        float distance = Vector2.Distance(upLocalPos, downLocalPos);
        
        Transform transOnUp = GenerateRaycast();
        if(transOnUp != null)
        {
            // A click needs all three: the same object under the pointer on down and up, less than
            // distancePixelsClick of movement measured in render-texture pixels, and no drag in
            // progress. Otherwise the object gets a plain pointer-up.
            if(transOnUp == downTrans && distance < distancePixelsClick && !objectIsMoving)
            {
                // lastPoint is the hit point from the raycast just made on release.
                transOnUp.SendMessage("OnPointerClick", lastPoint, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                transOnUp.SendMessage("OnPointerUp", SendMessageOptions.DontRequireReceiver);
            }
        }
        
    }

    public void OnDrag()
    {
        Transform trans = GenerateRaycast();
        
        if(!objectIsMoving)
        {
            if (trans != null)
            {
                trans.SendMessage("OnPointerDrag", lastPoint, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                DragController.instance.Drag();

            }
        }
    }

    Transform GenerateRaycast()
    {
        Vector2 localCursor;

        if (!GetLocalCursor(out localCursor))
        {
            return null;
        }
        
        RaycastHit hit;

        Ray ray = Camera_Manager.instance.cameraRender.ScreenPointToRay(localCursor);

        if (Physics.Raycast(ray, out hit))
        {
                        
            // Side effect: the hit point is kept for the click and drag messages that pass it on.
            lastPoint = hit.point;

            return hit.transform;
        }
        return null;
    }
    /// <summary>
    /// Maps the mouse into render-texture pixels with the origin at the lower-left. Example: a
    /// 1000x800 panel (after canvas scaling) with a centred pivot and the cursor at its centre
    /// gives local (0,0). Shifting by half the size gives (500,400), and scale 0.7 gives (350,280),
    /// the centre of the 700x560 texture built by CanvasRT_Render. Returns false when the point
    /// cannot be projected onto the panel's plane.
    /// </summary>
    public bool GetLocalCursor(out Vector2 localCursor)
    {
        localCursor = Vector2.zero;
        bool convert = RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRTPanel.rectTrans, Input.mousePosition, Camera_Manager.instance.cameraCanvas, out localCursor);
        if (!convert)
        {
            return false;
        }
        localCursor = localCursor * UI_Manager.instance.canvas.scaleFactor;

        Vector2 rectSize = GetRectTransSize();

        localCursor.x += rectSize.x* .5f;
        localCursor.y += rectSize.y * .5f;

        localCursor = localCursor * CanvasRT_Render.instance.scale;

        return true;
    }

    /// <summary>
    /// Finds where the cursor ray from the render camera crosses the plane through point trans with
    /// normal dir. Returns false when the ray runs parallel to the plane or the plane lies behind
    /// the camera.
    /// </summary>
    public bool GetObjectPos(Vector3 trans, Vector3 dir, out Vector3 pos)
    {
        pos = Vector3.zero;
        Vector2 localCursor;

        if (!GetLocalCursor(out localCursor))
        {
            return false;
        }
        Vector3 hitPoint = trans;
        
        Plane objectPlane = new Plane(dir, hitPoint);

        Ray ray = Camera_Manager.instance.cameraRender.ScreenPointToRay(new Vector3(localCursor.x, localCursor.y, hitPoint.z - Camera_Manager.instance.cameraRenderTrans.position.z));

        float dist;
        if(objectPlane.Raycast(ray, out dist))
        {
            pos = ray.origin + ray.direction * dist;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Panel size in screen pixels: the rect size multiplied by the root canvas scale factor.
    /// </summary>
    public Vector2 GetRectTransSize()
    {
        return canvasRTPanel.rectTrans.rect.size * UI_Manager.instance.canvas.scaleFactor;
    }
}
