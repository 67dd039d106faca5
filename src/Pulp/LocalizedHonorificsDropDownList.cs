/*
 * Obsolete drop-down list of localized honorifics that can read and set its selection by Honorific
 * value.
 */
using System;

namespace Pulp
{
	[Obsolete]
	public class LocalizedHonorificsDropDownList : DropDownList<LocalizedHonorific, LocalizedHonorificEvent, LocalizedHonorificsProvider, LocalizedHonorificsDropDownListElement, LocalizedHonorificsDropDownListElementsProvider, LocalizedHonorificDisplayer>
	{
		public Honorific SelectedValue
		{
			get
			{
				// Returns Honorific.None when nothing is selected.
				LocalizedHonorific selectedItem = SelectedItem;
				return selectedItem != null ? selectedItem.value : Honorific.None;
			}
			
			set
			{
				// Does nothing if the value is already selected. Otherwise it selects the first
				// non-null item with a matching value, and leaves the selection unchanged if no
				// item matches.
				LocalizedHonorific selectedItem = SelectedItem;
				if(selectedItem != null && selectedItem.value == value)
					return;
				foreach(var item in itemsProvider.Items)
				{
					if(item != null && item.value == value)
					{
						OnSelectItem(item);
						break;
					}
				}
			}
		}
	}
}
