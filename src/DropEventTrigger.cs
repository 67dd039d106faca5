using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Raised when dropping an object on another one.
/// </summary>

public class DropEventTrigger
	: MonoBehaviour
	, IDropHandler
{
	[Header("Filter")]
	public EventFilter filter;

	[Header("Events")]
	public PointerEvent onDrop;

	/// <summary>
	/// Invokes the IDropHandler.OnDrop(eventData) event.
	/// </summary>
	/// <param name="eventData">Event data.</param>

	public void OnDrop(PointerEventData eventData)
	{
		// With no filter, every drop is forwarded. A rejected drop raises nothing.
		if (filter != null && ! filter.AcceptEvent(eventData))
		{
			return;
		}
		
		onDrop.Invoke(eventData);
	}
}
