/*
 * Pairs an Honorific value with a localization text key and declares the matching UnityEvent type.
 * Text is resolved through Localization.TryGetText, which reports its result to a callback.
 */
using System;
using UnityEngine.Events;

namespace Pulp
{
	[Serializable]
	public class LocalizedHonorificEvent : UnityEvent<LocalizedHonorific>{}
	
	/// <summary>
	/// Values that represent relations between honorifics and the words used to display them.
	/// </summary>
	[Serializable]
	public class LocalizedHonorific
	{
		
		public Honorific value;
		
		public string textKey;
		
		public LocalizedHonorific()
		{
		}
		public LocalizedHonorific(Honorific value, string textKey)
		{
			this.value = value;
			this.textKey = textKey;
		}
		/// <summary>
		/// With autoTextKey set, the key is "honorific_" followed by the lowercase enum name, so
		/// Honorific.None gives "honorific_none". Without it, textKey stays null.
		/// </summary>
		public LocalizedHonorific(Honorific value, bool autoTextKey)
		{
			this.value = value;
			if(autoTextKey)
			{
				this.textKey = "honorific_"+value.ToString().ToLower();
			}
		}
		
		/// <summary>
		/// Builds a temporary entry with the automatic key and resolves that key.
		/// </summary>
		public static void TryGetLocalizedValue(Honorific value, UnityAction<bool, string> callback)
		{
			new LocalizedHonorific(value, true).TryGetLocalizedValue(callback);
		}
		
		public void TryGetLocalizedValue(UnityAction<bool, string> callback)
		{
			Localization.TryGetText(textKey, callback);
		}
	}
}
