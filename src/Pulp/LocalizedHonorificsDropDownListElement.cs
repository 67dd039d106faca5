/*
 * Obsolete drop-down entry that displays a LocalizedHonorific and forwards selection through
 * UnityEvents.
 */
using System;
using UnityEngine.Events;

namespace Pulp
{
	[Obsolete]
	public class LocalizedHonorificsDropDownListElement : LocalizedHonorificDisplayer, IDropDownListElement<LocalizedHonorific, LocalizedHonorificEvent>
	{
		public LocalizedHonorificEvent onSelect;
		
		public UnityEvent onSelected;
		public UnityEvent onDeselected;
		
		public LocalizedHonorificEvent OnSelectEvent { get{return onSelect;}}
		
		/// <summary>
		/// Raises onSelect with the displayed item; the list reaches this event through
		/// OnSelectEvent.
		/// </summary>
		public void Select()
		{
			onSelect.Invoke(Item);
		}
		
		public void OnSelected()
		{
			onSelected.Invoke();
		}
		
		public void OnDeselected()
		{
			onDeselected.Invoke();
		}
	}
}
