using UnityEngine.EventSystems;


/**
 * Internal interface that makes the Event Manager compatible with C# generic delegates.
 */
public interface Handle<T, Param> : IEventSystemHandler where T : IMessage<Param> {
	
	/**
	 * Occurs when an event of the given context is fired.
	 */
	void On<T0>(Param param);

}
