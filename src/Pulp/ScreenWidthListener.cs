using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// Raises onValueChange with Screen.width whenever the width changes, including in edit mode.
	/// </summary>
	[ExecuteInEditMode]
	public class ScreenWidthListener : MonoBehaviour
	{
		public IntEvent onValueChange = new IntEvent();
		
		/// <summary>
		/// A value of -1 never matches a real width, so the first Update fires.
		/// </summary>
		int lastValue = -1;
		
		void OnValidate()
		{
			// Resetting the value makes the next Update send the current width again after an
			// inspector edit.
			lastValue = -1;
		}
		void Update()
		{
			int width = Screen.width;
			if(width != lastValue)
			{
				lastValue = width;
				onValueChange.Invoke(width);
			}
		}
	}
}
