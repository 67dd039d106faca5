/*
 * Exposes a parameterless UnityEvent that listeners subscribe to in order to hear of value
 * changes.
 */
using UnityEngine.Events;

public interface IValueChangeNotifier
{
	UnityEvent ValueChangeEvent { get; }
}
