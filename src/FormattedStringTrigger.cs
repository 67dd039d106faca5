/*
 * Runs the format field through string.Format with one to three arguments or an argument array,
 * then passes the text to onResultString. The typed single-argument variants for float, int, bool,
 * string and DateTime behave like Format(object).
 */
using UnityEngine;

/// <summary>
/// A MonoBehaviour used to format strings.
/// </summary>

public class FormattedStringTrigger : MonoBehaviour
{
	/// <summary>
	/// Placeholders index the arguments: "{0} pts" with FormatInt(5) gives "5 pts". A placeholder
	/// beyond the supplied arguments makes string.Format throw FormatException.
	/// </summary>
	public string format = "{0}";
	public StringEvent onResultString = new StringEvent();

	/// <summary>
	/// Format the specified args in the current format.
	/// </summary>
	/// <param name="args">Arguments.</param>
	
	public void Format(object arg0)
	{
		onResultString.Invoke(string.Format(format, arg0));
	}


	public void Format(object arg0, object arg1)
	{
		onResultString.Invoke(string.Format(format, arg0, arg1));
	}


	public void Format(object arg0, object arg1, object arg2)
	{
		onResultString.Invoke(string.Format(format, arg0, arg1, arg2));
	}


	/// <summary>
	/// The array elements become the arguments, so {1} reads args[1].
	/// </summary>
	public void Format(object[] args)
	{
		onResultString.Invoke(string.Format(format, args));
	}


	public void FormatFloat(float arg0)
	{
		onResultString.Invoke(string.Format(format, arg0));
	}


	public void FormatInt(int arg0)
	{
		onResultString.Invoke(string.Format(format, arg0));
	}


	public void FormatBool(bool arg0)
	{
		onResultString.Invoke(string.Format(format, arg0));
	}


	public void FormatString(string arg0)
	{
		onResultString.Invoke(string.Format(format, arg0));
	}


	public void FormatDateTime(System.DateTime arg0)
	{
		onResultString.Invoke(string.Format(format, arg0));
	}
}
