/*
 * Forwards every item change of its target asset, including the value pushed at registration, to
 * this component's own serialized onItemChange event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public abstract class ItemRefAssetListener<ITEM, EVENT, ASSET> : ItemRefAssetListenerBase<ITEM, EVENT, ASSET>
		where EVENT : UnityEvent<ITEM>, new()
		where ASSET : ItemRefAsset<ITEM, EVENT>
	{
		[Header("Events")]
		public EVENT onItemChange = new EVENT();

		protected override void OnItemChange(ITEM item)
		{
			onItemChange.Invoke(item);
		}
	}
}
