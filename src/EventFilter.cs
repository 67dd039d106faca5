/*
 * Predicates, written as combinable components, that decide whether an event-system event is
 * accepted. PointerEventFilter routes pointer events to AcceptPointerEvent and answers every other
 * event with a fixed flag. The composite counts how many child filters accept and how many reject,
 * and lets CompositeConditionTypeUtils decide from those counts. Three filters treat an unset
 * reference field as accepting everything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputModuleEventFilter : EventFilter
{
    public BaseInputModule inputModule;

    public override bool AcceptEvent(BaseEventData eventData)
    {
        return inputModule == null || eventData.currentInputModule == inputModule;
    }
}

public class CompositeEventFilter : EventFilter
{
    public CompositeConditionType condition;
    public List<EventFilter> filters;

    public override bool AcceptEvent(BaseEventData eventData)
    {
        int numAccepted = 0;
        int numRejected = 0;
        // All children are asked with no early exit, so accepted plus rejected always equals the
        // list's count.
        foreach (var filter in filters)
        {
            if (filter.AcceptEvent(eventData))
            {
                ++numAccepted;
            }
            else
            {
                ++numRejected;
            }
        }
        return CompositeConditionTypeUtils.Test(condition, numAccepted, numRejected);
    }
}

public abstract class EventFilter : MonoBehaviour
{
    public abstract bool AcceptEvent(BaseEventData eventData);
}

public class AltButtonDownEventFilter : EventFilter
{
    public override bool AcceptEvent(BaseEventData eventData)
    {
        // Reads the keyboard directly at call time and ignores the event, so it accepts any event
        // while either Alt key is held.
        return Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt);
    }
}

public class InRenderPanelEventFilter : PointerEventFilter
{
    public RenderPanel panel;

    public override bool AcceptPointerEvent(PointerEventData eventData)
    {
        return panel == null || panel.ContainsScreenPoint(eventData.position);
    }
}

public class MouseButtonEventFilter : PointerEventFilter
{
    public PointerEventData.InputButton[] buttons;

    public override bool AcceptPointerEvent(PointerEventData eventData)
    {
        // Accepts an event only when its button is listed in buttons.
        return ArrayUtils.Contains(buttons, eventData.button);
    }
}

public abstract class PointerEventFilter : EventFilter
{
    /// <summary>
    /// The answer given for events that are not PointerEventData.
    /// </summary>
    public bool acceptNonPointerEvents;

    public abstract bool AcceptPointerEvent(PointerEventData eventData);

    public override bool AcceptEvent(BaseEventData eventData)
    {
        if (eventData is PointerEventData)
        {
            return AcceptPointerEvent((PointerEventData) eventData);
        }
        return acceptNonPointerEvents;
    }
}

public class RaycasterEventFilter : PointerEventFilter
{
    public BaseRaycaster raycaster;

    public override bool AcceptPointerEvent(PointerEventData eventData)
    {
        return raycaster == null || eventData.pointerCurrentRaycast.module == raycaster;
    }
}
