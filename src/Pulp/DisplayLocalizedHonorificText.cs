using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// Shows a LocalizedHonorific by handing its textKey to the LocalizedText on the same object.
	/// </summary>
	[RequireComponent(typeof(LocalizedText))]
	public class DisplayLocalizedHonorificText : PropertyDisplayer<LocalizedHonorific, LocalizedHonorificEvent, LocalizedHonorificDisplayer>
	{
		private LocalizedText text;
		
		void Awake()
		{
			text = GetComponent<LocalizedText>();
		}
		
		/// <summary>
		/// Fetches the component again if this runs before Awake. A null item sets the key to null.
		/// </summary>
		protected override void OnDisplayedItemChange(LocalizedHonorific item)
		{
			if(text == null)
				text = GetComponent<LocalizedText>();
			
			text.Key = item?.textKey;
		}
	}
}
