using UnityEngine;

/// <summary>
/// Raises onInvoke with a random float between min and max, both ends included.
/// </summary>
public class RandomFloatTrigger : MonoBehaviour
{
	public float min = 0;
	public float max = 1;
	
	public FloatEvent onInvoke = new FloatEvent();
	
	public void Invoke()
	{
		onInvoke.Invoke(Random.Range(min, max));
	}
}
