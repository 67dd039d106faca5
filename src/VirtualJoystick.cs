/*
 * On-screen joystick driven by the mouse position. A drag start places the background under the
 * pointer, and dragging moves the knob within a square of moveRadius around its start. Each drag
 * step or release sends the vertical and horizontal deflection, each in -1..1, through two float
 * events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class VirtualJoystick : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    [Header("GUI")]
    [SerializeField]
    private Transform joystickBackground;

    [SerializeField]
    private Transform joystick;

    [SerializeField]
    private float moveRadius = 50;

    private Vector3 startPos;
    private float forwardSpeed = 0;
    private float rightSpeed = 0;

    [Header("Events")]
    public UnityEvent onBeginDrag = new UnityEvent();
    public UnityEvent onDrag = new UnityEvent();
    public UnityEvent onEndDrag = new UnityEvent();

    [Space(20)]
    public FloatEvent onVerticalMove = new FloatEvent();
    public FloatEvent onHorizontalMove = new FloatEvent();


    private void OnValidate()
    {
        // Keeps the radius at least 1 so the speed divisions below never divide by zero.
        moveRadius = Mathf.Max(1, moveRadius);
    }

    private void Start()
    {
        startPos = joystick.position;
    }

    public void ChangePos()
    {
        // The event data is never read, so passing null is accepted.
        OnBeginDrag(null);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        joystickBackground.position = Input.mousePosition;
        startPos = joystick.position;
        onBeginDrag.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        joystick.position = Input.mousePosition;
        joystick.position = new Vector3(
        Mathf.Clamp(joystick.position.x, startPos.x - moveRadius, startPos.x + moveRadius),
        Mathf.Clamp(joystick.position.y, startPos.y - moveRadius, startPos.y + moveRadius));
        // Example with moveRadius 50: a pointer 30 right of start gives 0.6, and one 80 right is
        // clamped to 50 and gives 1.
        forwardSpeed = Mathf.Clamp((joystick.position.y - startPos.y) / moveRadius, -1, 1);
        rightSpeed = Mathf.Clamp((joystick.position.x - startPos.x) / moveRadius, -1, 1);

        Invoke();
        onDrag.Invoke();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        joystick.position = startPos;
        forwardSpeed = 0;
        rightSpeed = 0;

        Invoke();
        onEndDrag.Invoke();
    }

    private void Invoke()
    {
        onVerticalMove.Invoke(forwardSpeed);
        onHorizontalMove.Invoke(rightSpeed);
    }
}
