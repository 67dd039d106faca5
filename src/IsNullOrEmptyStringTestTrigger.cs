using UnityEngine;

/// <summary>
/// A MonoBehaviour used to perform string tests.
/// </summary>

public class IsNullOrEmptyStringTestTrigger : MonoBehaviour
{
	public StringEvent onIsNotNullNorEmpty = new StringEvent();
	public StringEvent onIsNullOrEmpty = new StringEvent();

	/// <summary>
	/// Invoke the specialized UnityEvent.
	/// </summary>
	/// <param name="str">The tested string.</param>
	
	public void Invoke(string str)
	{
		// Whitespace-only strings count as non-empty.
		if (string.IsNullOrEmpty(str))
		{
			onIsNullOrEmpty.Invoke(str);
		}
		else
		{
			onIsNotNullNorEmpty.Invoke(str);
		}
	}
}
