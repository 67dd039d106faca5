using UnityEngine.EventSystems;


/**
 * Internal interface that makes the Event Manager compatible with C# generic delegates.
 */
public interface Handle<T> : IEventSystemHandler where T : IMessage {
	
	/**
	 * Occurs when an event of the given context is fired.
	 */
	void On<T0>();

}
