/*
 * Holds a single serialized item in an asset and raises onItemChange only when a new value differs
 * under EqualityComparer<ITEM>.Default; OnValidate re-raises the current item after inspector
 * edits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public abstract class ItemRefAsset<ITEM, EVENT> : BetterScriptableObject where EVENT : UnityEvent<ITEM>, new()
	{
		[SerializeField]
		private ITEM item = default(ITEM);
		public EVENT onItemChange = new EVENT();

		public ITEM Item
		{
			get { return item; }
			set
			{
				if (!EqualityComparer<ITEM>.Default.Equals(value, item))
				{
					item = value;
					onItemChange.Invoke(value);
				}
			}
		}

		public void SetDefaultItem()
		{
			Item = default(ITEM);
		}

		private void OnValidate()
		{
			onItemChange.Invoke(item);
		}
	}
}
