/*
 * Shows a nullable DateTime in the attached Text: a value is formatted with format, and null shows
 * defaultText. The Format and DefaultText setters treat null as empty and call Refresh only when
 * the value actually changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Pulp
{
	[RequireComponent(typeof(Text))]
	public class DisplayDateTimeText : DateTimePropertyDisplayer
	{
		[SerializeField]
		private string format = "dd/MM/yyyy - HH:mm:ss - K";
		
		[SerializeField]
		private string defaultText = string.Empty;
		
		public string Format
		{
			get
			{
				return format;
			}
			set
			{
				if (value == null)
					value = string.Empty;
				if (value != format)
				{
					format = value;
					Refresh ();
				}
			}
		}
		
		public string DefaultText
		{
			get
			{
				return defaultText;
			}
			set
			{
				if (value == null)
					value = string.Empty;
				if (value != defaultText)
				{
					defaultText = value;
					Refresh ();
				}
			}
		}
		
		protected override void OnDisplayedItemChange (DateTime? item)
		{
			// Unity's overloaded == is true for a destroyed component, so a change arriving after
			// destruction does nothing.
			if (this == null)
				return;
			GetComponent<Text> ().text = item.HasValue ? item.Value.ToString (format) : defaultText;
		}
	}
}
