/*
 * Obsolete concrete providers for the honorific drop-down list: one returns a single prefab for
 * every item, and the other serves a serialized list of items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
	[Obsolete]
	public class SimpleLocalizedHonorificsDropDownListElementsProvider : LocalizedHonorificsDropDownListElementsProvider
	{
		public LocalizedHonorificsDropDownListElement elementPrefab;
		
		/// <summary>
		/// Returns the same prefab whatever the item is.
		/// </summary>
		public override LocalizedHonorificsDropDownListElement GetDisplayerPrefab(LocalizedHonorific item)
		{
			return elementPrefab;
		}
	}
	
	[Obsolete]
	public class SimpleLocalizedHonorificsProvider : LocalizedHonorificsProvider
	{
		[SerializeField]
		private List<LocalizedHonorific> items;
		
		public override List<LocalizedHonorific> Items { get{return items;}}
		
		/// <summary>
		/// Replaces the list reference and raises onRefresh so that displays rebuild.
		/// </summary>
		public virtual void SetItems(List<LocalizedHonorific> value)
		{
			items = value;
			onRefresh.Invoke();
		}
		
		/// <summary>
		/// Inspector edits raise onRefresh only while the editor is in play mode.
		/// </summary>
		protected virtual void OnValidate()
		{
			if(Application.isEditor && Application.isPlaying)
			{
				onRefresh.Invoke();
			}
		}
	}
}
