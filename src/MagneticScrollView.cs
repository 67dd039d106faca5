/*
 * Drives a snapping carousel on a ScrollRect whose content children sit in a horizontal or
 * vertical layout group. Update either autoscrolls while inMotionAtStart is set, or eases the
 * content's offsetMin and offsetMax toward targetMin and targetMax while canMove is set. It then
 * restyles every child through four curves keyed on the child's distance from the view centre.
 * Dragging stops both modes. Releasing a drag snaps to the nearest slot and starts
 * WaitForUserInput, which turns autoscroll back on after timerWaitForActionUser seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MagneticScrollView : MonoBehaviour, IEndDragHandler, IDragHandler
{

    public GameObject popupChargement;
    public Direction facing;

    //detect direction
    private Vector2 touchZeroPos;

    private Coroutine waitForUserInputRoutine;

    private ScrollRect scrollRect;
    private RectTransform contentRect;

    [SerializeField]
    private AnimationCurve scaleCurve;
    [SerializeField]
    private AnimationCurve alphaCurve;
    [SerializeField]
    private AnimationCurve orderCurve;
    [SerializeField]
    private AnimationCurve offsetXCurve;

    /// <summary>
    /// Half the content's width; OnEndDrag uses it to turn offsetMin into a position measured from
    /// the content's centre.
    /// </summary>
    private float treshold;
    private float targetMin;
    private float targetMax;
    /// <summary>
    /// The distance the content moves per item; SetStep sets it, and it is 0 until then.
    /// </summary>
    private float step;
    /// <summary>
    /// True while MoveContentRect is easing toward the targets; it is cleared on arrival and when a
    /// drag begins.
    /// </summary>
    private bool canMove;
    /// <summary>
    /// Index of the child nearest the view centre, refreshed by GetSelected or forced by
    /// SetSelected.
    /// </summary>
    private int currentTargetIndex;

    private bool firstMove;
    private float firstStep;

    public bool inMotionAtStart = true;
    public float speed = 0.2f;
    public float scrollAmount = 4f;
    public float timerWaitForActionUser = 5f;

    /// <summary>
    /// Two frames pass before the step is measured from the first child's width; measuring earlier
    /// can read sizes the layout group has not yet set.
    /// </summary>
    private IEnumerator Start()
    {
        scrollRect = GetComponent<ScrollRect>();
        contentRect = scrollRect.content;

        yield return null;
        yield return null;

        SetStep();
    }

    void Update()
    {
        if (inMotionAtStart)
        {
            Autoscroll();
        }
        else if (canMove)
        {
            MoveContentRect();
        }

        Settings();
    }

    /// <summary>
    /// While already easing, the step is added to the current targets, so quick repeated clicks
    /// pile up. When idle, the targets start from the live offsets: with step 300 and offsetMin.x
    /// -450, targetMin becomes -150.
    /// </summary>
    public void ClickNext()
    {
        if (canMove)
        {
            targetMin += step;
            targetMax += step;

        }
        else
        {
            targetMin = contentRect.offsetMin.x + step;
            targetMax = contentRect.offsetMax.x + step;
            canMove = true;
        }
    }

    /// <summary>
    /// Mirrors ClickNext with the step subtracted, so while easing the steps also accumulate on the
    /// current targets.
    /// </summary>
    public void ClickPrevious()
    {
        if (canMove)
        {
            targetMin -= step;
            targetMax -= step;

        }
        else
        {

            targetMin = contentRect.offsetMin.x - step;
            targetMax = contentRect.offsetMax.x - step;
            canMove = true;
        }
    }

    /// <summary>
    /// Converts an index difference into that many single steps. A higher index means the content
    /// must shift toward negative x, so it calls ClickPrevious. For example, from index 1 to index
    /// 3 it makes two ClickPrevious calls, each subtracting one step.
    /// </summary>
    public void SetTarget(int newIndexTarget)
    {
        GetSelected();
        int difIndexTarget = newIndexTarget - currentTargetIndex;

        if(difIndexTarget > 0)
        {
            for (int i = 0; i < Mathf.Abs(difIndexTarget); i++)
            {
                ClickPrevious();
            }
        }else if(difIndexTarget < 0)
        {
            for (int i = 0; i < Mathf.Abs(difIndexTarget); i++)
            {
                ClickNext();
            }
        }
    }

    /// <summary>
    /// Any drag hands control to the ScrollRect: autoscroll and easing stop so Update does not
    /// fight the finger.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        Touch touch0 = Input.GetTouch(0);
        touchZeroPos = touch0.position;

        inMotionAtStart = false;
        canMove = false;
        // A pending resume is cancelled while the user interacts.
        StopWaitForUserInput();
    }

    public void OnEndDrag(PointerEventData data)
    {
        Touch touch0 = Input.GetTouch(0);
        Vector2 touchZeroNewPos = touch0.position;

        float distance = Vector2.Distance(data.pressPosition, touchZeroNewPos);

        // A release within 1.5 pixels of the press counts as a tap. Easing resumes toward the old
        // targets, but no resume timer starts, so autoscroll stays off.
        if (distance < 1.5f )
        {
            canMove = true;

            StopWaitForUserInput();
            return;
        }

        treshold = contentRect.sizeDelta.x * 0.5f;

        float min = contentRect.offsetMin.x + treshold;
        float max = contentRect.offsetMax.x - treshold;

        // Rounds the centred position to the nearest slot. With sizeDelta.x 1200, offsetMin.x -980
        // and step 300, treshold is 600 and min is -380, so index is round(-1.27) = -1. That gives
        // targetMin -900 and targetMax 300.
        int index = Mathf.RoundToInt(min / step);

        targetMin = -treshold + (step * index);
        targetMax = treshold + (step * index);

        // With an even child count, the slot grid is shifted half a step, matching the half-step
        // offset SetStep applies at start.
        if (contentRect.childCount % 2 == 0)
        {
            targetMin += step * 0.5f;
            targetMax += step * 0.5f;
        }
        canMove = true;

        StopWaitForUserInput();
        waitForUserInputRoutine = StartCoroutine(WaitForUserInput());
    }

    void MoveContentRect()
    {
        // Only offsetMin is tested, because both offsets lerp by the same factor and keep their
        // gap. Arrival happens when the lerp result equals the target in float precision; both
        // offsets are then set exactly and easing stops.
        float dif = Mathf.Abs(contentRect.offsetMin.x - targetMin);
        if (dif > Mathf.Epsilon)
        {
            float newMin = Mathf.Lerp(contentRect.offsetMin.x, targetMin, Time.deltaTime * 10);
            contentRect.offsetMin = new Vector2(newMin , contentRect.offsetMin.y);

            float newMax = Mathf.Lerp(contentRect.offsetMax.x, targetMax, Time.deltaTime * 10);
            contentRect.offsetMax = new Vector2(newMax, contentRect.offsetMax.y);

        }
        else
        {
            contentRect.offsetMin = new Vector2(targetMin, contentRect.offsetMin.y);
            contentRect.offsetMax = new Vector2(targetMax, contentRect.offsetMax.y);
            canMove = false;
            firstMove = false;
        }

        // Refreshing every frame keeps currentTargetIndex correct for SetTarget while the content
        // is moving.
        GetSelected();
    }

    void SetStep()
    {
        var horizontalLayout = contentRect.GetComponent<HorizontalLayoutGroup>();
        var verticalLayout = contentRect.GetComponent<VerticalLayoutGroup>();

        // Spacing comes from the horizontal layout if present, otherwise from the vertical one;
        // one of the two must exist.
        var spacing = horizontalLayout != null ? horizontalLayout.spacing : verticalLayout.spacing;

        // The step comes from the first child only, so every item is treated as being as wide as
        // child 0. For example, a width of 280 plus spacing 20 gives a step of 300.
        float widthItem = contentRect.transform.GetChild(0).GetComponent<RectTransform>().GetWidth();

            step = widthItem + spacing;

        // An even count starts by easing half a step toward negative x, the same half-step used
        // when snapping.
        if (contentRect.childCount % 2 == 0)
        {
            firstStep = step * 0.5f;
            firstMove = true;
            targetMin = contentRect.offsetMin.x - firstStep;
            targetMax = contentRect.offsetMax.x - firstStep;
            canMove = true;
        }

    }

    public int GetSelected()
    {

        float distance = float.MaxValue;
        int indexClosest = -1;

        Vector3 rectPos = scrollRect.transform.position;

        // A linear search over every child. Scanning from the last child with a strict comparison
        // means ties go to the higher index. With no children it returns -1.
        for (int i = contentRect.childCount - 1; i >= 0; i--)
        {

            Vector3 childPos = contentRect.GetChild(i).position;
            float distItem = (childPos - rectPos).magnitude;

            if (distItem < distance)
            {
                distance = distItem;
                indexClosest = i;
            }
        }

        currentTargetIndex = indexClosest;

        return currentTargetIndex;
    }

    public void SetSelected(int index)
    {
        currentTargetIndex = index;
    }

    /// <summary>
    /// Runs every frame after movement. Each item is styled by its distance from the ScrollRect's
    /// position divided by Screen.width, so the curves are read over that ratio: an item 480 away
    /// on a 1920-wide screen evaluates each curve at 0.25.
    /// </summary>
    void Settings()
    {
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        Vector3 rectPos = scrollRect.transform.position;

        for (var i = contentRect.childCount - 1; i >= 0; i--)
        {

            Transform item = contentRect.GetChild(i);

            ScaleItem(rectPos, item, screenSize);
            AlphaItem(rectPos, item, screenSize);
            OrderLayerItem(rectPos, item, screenSize);
            OffsetXItem(rectPos, item, screenSize);

        }

    }

    void ScaleItem(Vector3 rectPos, Transform item, Vector2 screenSize)
    {

        Vector3 itemPos = item.position;
        var dist = (itemPos - rectPos).magnitude;
        float screenWidth = screenSize.x;
        var value = scaleCurve.Evaluate(dist / screenWidth);
        item.transform.localScale = new Vector3(value, value, value);

    }

    void AlphaItem(Vector3 rectPos, Transform item, Vector2 screenSize)
    {

        Vector3 itemPos = item.position;
        var dist = (itemPos - rectPos).magnitude;
        float screenWidth = screenSize.x;
        var value = alphaCurve.Evaluate(dist / screenWidth);
        CanvasRenderer[] itemRenderers = item.GetComponentsInChildren<CanvasRenderer>();

        for (var i = itemRenderers.Length - 1; i >= 0; i--)
            itemRenderers[i].SetAlpha(value);

    }

    void OrderLayerItem(Vector3 rectPos, Transform item, Vector2 screenSize)
    {

        Vector3 itemPos = item.position;
        var dist = (itemPos - rectPos).magnitude;
        float screenWidth = screenSize.x;
        var value = orderCurve.Evaluate(dist / screenWidth);
        // Each item's first child must carry a Canvas. The curve value is rounded into
        // sortingOrder, which lets items at different distances draw above or below one another.
        Canvas itemCanvas = item.GetChild(0).GetComponent<Canvas>();
        itemCanvas.sortingOrder = Mathf.RoundToInt(value);

    }

    void OffsetXItem(Vector3 rectPos, Transform item, Vector2 screenSize)
    {
        Vector3 itemPos = item.position;
        var dist = (itemPos - rectPos).magnitude;
        float screenWidth = screenSize.x;
        float value = offsetXCurve.Evaluate(dist / screenWidth);
        // The curve gives a magnitude and the sign flips for items right of centre, so a positive
        // value pulls both sides toward the middle. The offset goes on the first child rather than
        // the item, because the layout group positions the item itself.
        if (itemPos.x > rectPos.x)
        {
            value = -value;
        }
        item.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(value, 0);
    }

    void Autoscroll()
    {
        firstMove = false;

        int direction = 0;
        // BACKWARD drifts the content toward +x and FORWARD toward -x; if facing is neither,
        // direction stays 0 and nothing moves.
        switch (facing)
        {
            case Direction.BACKWARD:
                direction = 1;
                break;
            case Direction.FORWARD:
                direction = -1;
                break;
        }

        // Lerping toward a point always scrollAmount ahead gives a steady drift of scrollAmount *
        // min(1, deltaTime * speed) per frame. At 60 fps that is about 4 * 0.0033 ≈ 0.013 units.
        // The two-component target also drives z toward 0.
        contentRect.localPosition = Vector3.Lerp(contentRect.localPosition, new Vector3(contentRect.localPosition.x + (scrollAmount * direction), contentRect.localPosition.y), Time.deltaTime * speed);
    }

    /// <summary>
    /// Restarts the resume timer, so autoscroll stays paused for a full timerWaitForActionUser
    /// seconds from this call.
    /// </summary>
    public void ValidationStep()
    {
        StopWaitForUserInput();
        waitForUserInputRoutine = StartCoroutine(WaitForUserInput());
    }

    private void StopWaitForUserInput()
    {
        if (waitForUserInputRoutine != null)
        {
            StopCoroutine(waitForUserInputRoutine);
            waitForUserInputRoutine = null;
        }
    }

    public void SetScene(string sceneName, int indexItem)
    {
        // GetSelected is called for its side effect of refreshing currentTargetIndex, which
        // SetTarget relies on.
        int indexItemSelected = GetSelected();
        // A non-empty scene name shows the loading popup and loads that scene; otherwise the
        // carousel only moves to indexItem.
        if (!string.IsNullOrEmpty(sceneName))
        {
        


            popupChargement.SetActive(true);
            SceneManager.LoadScene(sceneName);
        }
        else
        {
            SetTarget(indexItem);
        }
    }

    //stop the move, and start it again after the user wait delay
    IEnumerator WaitForUserInput()
    {
        inMotionAtStart = false;
        yield return new WaitForSeconds(timerWaitForActionUser);

        // If StopWaitForUserInput cancels the coroutine before the delay ends, this line never
        // runs and autoscroll stays off.
        inMotionAtStart = true;
    }

}
