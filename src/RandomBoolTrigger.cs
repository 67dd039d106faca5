using UnityEngine;

/// <summary>
/// Raises onInvoke with a random bool.
/// </summary>
public class RandomBoolTrigger : MonoBehaviour
{
	public BoolEvent onInvoke = new BoolEvent();
	
	public void Invoke()
	{
		// The int overload of Random.Range excludes the upper bound, so it returns 0 or 1 with
		// equal odds.
		onInvoke.Invoke(Random.Range(0, 2) > 0);
	}
}
