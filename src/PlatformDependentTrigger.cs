using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A MonoBehaviour used to trigger coherent events dependent on the platform.
/// </summary>

public class PlatformDependentTrigger : MonoBehaviour
{
	[System.Serializable]
	public class Entry
	{
		public RuntimePlatform[] platforms;
		public UnityEvent onIsCurrentPlatform = new UnityEvent();
	}
	
	public List<Entry> entries = new List<Entry>();
	public UnityEvent onIsOtherPlatform = new UnityEvent();

	/// <summary>
	/// Invoke the events dependent on current platform.
	/// </summary>

	public void Invoke()
	{
		bool isOtherPlatform = false;
		foreach (var e in entries)
		{
			// All entries listing the current platform fire. The fallback fires only when none
			// matched.
			if (ArrayUtils.Contains(e.platforms, Application.platform))
			{
				isOtherPlatform = true;
				e.onIsCurrentPlatform.Invoke();
			}
		}
		if (! isOtherPlatform)
		{
			onIsOtherPlatform.Invoke();
		}
	}
}
