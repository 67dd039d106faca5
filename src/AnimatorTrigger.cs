/*
 * Relays a string message to every listener on onInvoke.
 */
using UnityEngine;

public class AnimatorTrigger : MonoBehaviour
{
	public StringEvent onInvoke = new StringEvent();

	public void Invoke(string message)
	{
		onInvoke.Invoke(message);
	}
}
