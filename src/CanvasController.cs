/*
 * Slides a canvas RectTransform sideways by easing the x of its offsetMin. It moves either back to
 * 0 or left by the info popup's width plus the screen area to the right of the popup's anchorMax.
 * Only one slide runs at a time, because each public call stops the coroutine held in movingTo
 * before starting another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanvasController : MonoBehaviour
{
    [SerializeField]
    private RectTransform canvasRectTrans;
    [SerializeField]
    private RectTransform popupInfos;
    [SerializeField]
    private float speed;

    private IEnumerator movingTo;

    IEnumerator MoveTo(float target)
    {
        while(canvasRectTrans.offsetMin.x != target)
        {
            Vector2 offsetLimit = canvasRectTrans.offsetMin;

            // Lerp approaches the target but never exactly reaches it, so within 0.1 the value
            // snaps to the target; this is what lets the while condition end.
            if (Mathf.Abs(offsetLimit.x - target) > 0.1f)
            {
                offsetLimit.x = Mathf.Lerp(offsetLimit.x, target, Time.deltaTime * speed);
            }
            else
            {
                offsetLimit.x = target;
            }
            canvasRectTrans.offsetMin = offsetLimit;
            yield return null;
        }
        // Clearing the handle on arrival lets the next call skip StopCoroutine.
        movingTo = null;
    }

    void MoveToMethode(float target)
    {
        Vector2 offsetLimit = canvasRectTrans.offsetMin;
        offsetLimit.x = target;
        canvasRectTrans.offsetMin = offsetLimit;
    }

    public void ResetCanvasRT()
    {
        if (movingTo != null)
        {
            StopCoroutine(movingTo);
        }
        movingTo = MoveTo(0f);

        StartCoroutine(movingTo);
    }

    public void OffsetCanvasRT()
    {
        if (movingTo != null)
        {
            StopCoroutine(movingTo);
        }

        // For example, if GetWidth gives 400, with anchorMax.x 0.8 and a 1920-pixel screen, the
        // result is 400 + 0.2 * 1920 = 784, so the canvas slides to an offset of -784.
        float widthPopup = popupInfos.GetWidth() + (1f - popupInfos.anchorMax.x) * Screen.width;
        movingTo = MoveTo(-widthPopup);

        StartCoroutine(movingTo);
    }
}
