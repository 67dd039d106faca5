using UnityEngine;

/// <summary>
/// Raises onInvoke with a random int from min to max.
/// </summary>
public class RandomIntTrigger : MonoBehaviour
{
	public int min = 0;
	public int max = 1;
	public bool maxIncluded = true;
	
	public IntEvent onInvoke = new IntEvent();
	
	public void Invoke()
	{
		// The int overload of Random.Range excludes the upper bound, so one is added when
		// maxIncluded is set; with 0 and 1 this gives Range(0, 2), which returns 0 or 1.
		onInvoke.Invoke(Random.Range(min, maxIncluded ? max+1 : max));
	}
}
