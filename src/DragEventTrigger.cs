using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards drag events accepted by the optional filter.
/// </summary>

public class DragEventTrigger
	: MonoBehaviour
	, IBeginDragHandler
	, IInitializePotentialDragHandler
	, IDragHandler
	, IEndDragHandler
{
	[Header("Filter")]
	public EventFilter filter;

	[Header("Events")]
	public PointerEvent onBeginDrag;
	public PointerEvent onInitializePotentialDrag;
	public PointerEvent onDrag;
	public PointerEvent onEndDrag;
	
	/// <summary>
	/// Invokes the IBeginDragHandler.OnBeginDrag() event.
	/// </summary>
	/// <param name="eventData">Event data.</param>

	public void OnBeginDrag(PointerEventData eventData)
	{
		// With no filter, every event is forwarded. A rejected event is dropped without notice.
		if (filter != null && ! filter.AcceptEvent(eventData))
		{
			return;
		}
		
		onBeginDrag.Invoke(eventData);
	}

	/// <summary>
	/// Invokes the IInitializePotentialDragHandler.OnInitializePotentialDrag() event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	
	public void OnInitializePotentialDrag(PointerEventData eventData)
	{
		// Filtered separately from begin drag, so a filter can accept one phase and reject
		// another.
		if (filter != null && ! filter.AcceptEvent(eventData))
		{
			return ;
		}
		
		onInitializePotentialDrag.Invoke(eventData);
	}

	/// <summary>
	/// Invokes the IDragHandler.OnDrag(eventData) event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	
	public void OnDrag(PointerEventData eventData)
	{
		if (filter != null && ! filter.AcceptEvent(eventData))
		{
			return;
		}
		
		onDrag.Invoke(eventData);
	}

	/// <summary>
	/// Invokes the IEndDragHandler.OnEndDrag(eventData) event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	
	public void OnEndDrag(PointerEventData eventData)
	{
		// If the filter rejects the end while it accepted the begin, listeners never see this drag
		// end.
		if (filter != null && ! filter.AcceptEvent(eventData))
		{
			return;
		}
		
		onEndDrag.Invoke(eventData);
	}
}
