/*
 * Rotates targetToRotate by dragging a single touch over empty space, then lets the rotation coast
 * to a stop. Drag starts the Dragging coroutine only if none is running. Dragging resets
 * MachineManager state, rotates while the pointer stays down, then starts DraggingInertie. In
 * product mode (allowRotation) the target turns about the up and right axes at
 * produitScreenRotateSpeed. Otherwise it turns only about the up axis, at machine or circle speed
 * depending on MachineManager.MachineZoom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragController : MonoBehaviour
{
    public static DragController instance;

    public Transform targetToRotate;
    public float dragSpeed = 2;
    public float magnitudeMin = 0.5f;
    public float lerpSpeed = 1;

    public bool allowRotation = false;

    /// <summary>
    /// Smoothed drag direction, which carries over into diff as the starting velocity for inertia.
    /// </summary>
    private Vector3 avgSpeed;
    private Vector3 diff;
    private Vector3 rotateTo = Vector3.zero;

    MachineManager machineManager;

    IEnumerator dragCoroutine;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        machineManager = MachineManager.instance;
    }


    public void Drag()
    {
        // dragCoroutine is cleared at the end of Dragging, so further Drag calls during the same
        // gesture are ignored.
        if (dragCoroutine == null)
        {
            dragCoroutine = Dragging(allowRotation);
            UI_Manager.instance.FadeArrow(false);
            AutoRotationManager.instance.StopWaiting();
            StartCoroutine(dragCoroutine);
        }
    }

    IEnumerator Dragging(bool allowRotationYaxis)
    {
        allowRotation = allowRotationYaxis;
        Vector3 mouseOrigin = Input.mousePosition;

        // Blocks clicks and drag forwarding in CanvasRT_Manager until the gesture ends.
        CanvasRT_Manager.instance.objectIsMoving = true;
        avgSpeed = Vector3.zero;

        bool startDrag = false;

        // In product mode rotation starts at once. Otherwise the pointer must first move more than
        // magnitudeMin pixels, and mouseOrigin is reset at that moment so the threshold distance
        // is not applied as rotation.
        if(allowRotation)
        {
            startDrag = true;
        }
        machineManager.ResetCanvas();
        machineManager.ResetRotate();
        machineManager.ActivePopupInfo(false);
        if (machineManager.MachineZoom)
        {
            machineManager.ActivePopupInfo(true);
        }
        else if (machineManager.ProduitZoom)
        {

            machineManager.ActivePopupInfo(true);
        }
        machineManager.StopRotation();
        // Stops any inertia left from the previous gesture so it does not fight the new drag.
        StopInertie();

        // Ends as soon as the pointer is released or the touch count is no longer one.
        while ((CanvasRT_Manager.instance.isPointerDown) && Input.touchCount == 1)
        {
            diff = (Input.mousePosition - mouseOrigin);

            float dist = diff.magnitude;

            if (dist > magnitudeMin && !startDrag)
            {
                mouseOrigin = Input.mousePosition;
                startDrag = true;
            }
            if (startDrag)
            {
                // Only the direction is used: the per-frame pixel distance is discarded.
                diff.Normalize();

                if (allowRotation)
                {
                    // Eases the direction toward the latest movement. Example: with dragSpeed 2 at
                    // 60 fps the factor is about 0.033, so avgSpeed moves about 3% of the way
                    // toward the new direction each frame.
                    avgSpeed = Vector3.Lerp(avgSpeed, diff, Time.deltaTime * dragSpeed);
                    diff = avgSpeed;

                    targetToRotate.Rotate(-Vector3.up * diff.x * machineManager.produitScreenRotateSpeed);
                    targetToRotate.Rotate(Vector3.right * diff.y * machineManager.produitScreenRotateSpeed);
                }
                else
                {
                    
                    float rotateSpeed = 0;

                    if(MachineManager.instance.MachineZoom)
                    {
                        rotateSpeed = machineManager.machineScreenRotateSpeed;
                    }
                    else
                    {
                        rotateSpeed = machineManager.circleScreenRotateSpeed;
                    }
                    
                    avgSpeed = Vector3.Lerp(avgSpeed, diff, Time.deltaTime * dragSpeed);
                    diff = avgSpeed;

                    targetToRotate.Rotate(-Vector3.up * diff.x * rotateSpeed);
                }

                mouseOrigin = Input.mousePosition;
            }
            yield return null;
        }
        if (startDrag)
        {
            // Started by name so that StopInertie's StopCoroutine by name can stop it.
            StartCoroutine("DraggingInertie");
        }

        UI_Manager.instance.FadeArrow(true);
        AutoRotationManager.instance.StartWaiting();

        dragCoroutine = null;
        CanvasRT_Manager.instance.objectIsMoving = false;
    }

    public void StopInertie()
    {
        StopCoroutine("DraggingInertie");
    }
    public void SetObjectToRotateYaxis(bool allowingRotation)
    {
        if(allowingRotation)
        {
            allowRotation = true;
        }
        else
        {
            allowRotation = false;
        }
    }

    /// <summary>
    /// Each frame diff shrinks by a factor of Time.deltaTime times lerpSpeed and keeps rotating the
    /// target. In product mode the loop runs until the target's Euler angles are within 0.1 of
    /// rotateTo, which stays at zero. Otherwise it runs until diff's length falls to 0.01 or less.
    /// The rotation speed is re-read every frame, so a zoom change during coasting alters the
    /// speed.
    /// </summary>
    IEnumerator DraggingInertie()
    {
        if(allowRotation)
        {
            while(Vector3.Distance(targetToRotate.eulerAngles, rotateTo) > 0.1f)
            {
                float i = (Time.deltaTime * lerpSpeed);

                diff = Vector3.Lerp(diff, Vector3.zero, i);

                targetToRotate.Rotate(-Vector3.up * diff.x * machineManager.produitScreenRotateSpeed);
                targetToRotate.Rotate(Vector3.right * diff.y * machineManager.produitScreenRotateSpeed);
                yield return null; 
            }
        }
        else
        {
            
            while(Vector3.Distance(diff, Vector3.zero) > 0.01f)
            {

                float i = (Time.deltaTime * lerpSpeed);

                diff = Vector3.Lerp(diff, Vector3.zero, i);

                float speed = MachineManager.instance.MachineZoom ? machineManager.machineScreenRotateSpeed : machineManager.circleScreenRotateSpeed;

                targetToRotate.Rotate(-Vector3.up * diff.x * speed);
                
                yield return null;
            }
        }
        StopInertie();
    }
}
