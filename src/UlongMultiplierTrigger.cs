using UnityEngine;

/// <summary>
/// Multiplies an incoming ulong by a float factor and raises onInvoke with the result, rounded to
/// the nearest whole number.
/// </summary>
public class UlongMultiplierTrigger : MonoBehaviour
{
	[SerializeField]
	private float factor = 1;
	
	public UlongEvent onInvoke = new UlongEvent();
	
	public void Invoke(ulong value)
	{
		// The product is computed in float, so only about seven significant digits survive. Adding
		// 0.5 before the cast rounds halves up; for example, factor 1.5 and input 3 give 4.5 + 0.5
		// = 5.
		onInvoke.Invoke((ulong)(factor * value + 0.5f));
	}
}
