/*
 * Keeps at most one GameObject of a group active through a shared GameObjectRefAsset whose Item
 * names the active object. Members write themselves into the asset when enabled and clear it when
 * disabled if they are still named. Each listener reacts to the asset's change event: members
 * activate only when they are the item, and the manager deactivates the previous object, activates
 * the new one and raises its own event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	[CreateAssetMenu(menuName = "PulpBundle/ItemRefAssets/GameObjectRefAsset")]
	public class GameObjectRefAsset : ItemRefAsset<GameObject, GameObjectEvent>
	{

	}

	public class GameObjectRefAssetListener : ItemRefAssetListener<GameObject, GameObjectEvent, GameObjectRefAsset>
	{
	}

	public abstract class GameObjectRefAssetListenerBase : ItemRefAssetListenerBase<GameObject, GameObjectEvent, GameObjectRefAsset>
	{
	}

	public class SingleActiveGroupManager : GameObjectRefAssetListenerBase
	{
		private GameObject activeObject = null;

		[SerializeField]
		private GameObjectEvent onActiveObjectChange = new GameObjectEvent();

		public GameObject ActiveObject
		{
			get
			{
				var asset = Target;
				return Target != null ? asset.Item : null;
			}

			set
			{
				var asset = Target;
				if (asset != null)
				{
					asset.Item = value;
				}
			}
		}

		public void SetNullActiveObject()
		{
			ActiveObject = null;
		}

		protected override void OnItemChange(GameObject item)
		{
			var previousObject = activeObject;
			activeObject = item;

			if (previousObject != null)
			{
				previousObject.SetActive(false);
			}

			if (activeObject != null)
			{
				activeObject.SetActive(true);
			}

			onActiveObjectChange.Invoke(activeObject);
		}
	}

	public class SingleActiveGroupMember : GameObjectRefAssetListenerBase
	{
		protected override void OnEnable()
		{
			var asset = Target;
			if (asset != null)
			{
				// Setting the item before base.OnEnable registers makes the other members switch
				// off first; registration then pushes the current item, which is this object.
				asset.Item = gameObject;
			}
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			// Unregistering before clearing the item keeps this member's own handler from running
			// on its way out.
			base.OnDisable();
			var asset = Target;
			if (asset != null && asset.Item == gameObject)
			{
				asset.Item = null;
			}
		}

		protected override void OnItemChange(GameObject item)
		{
			if (this != null)
				gameObject.SetActive(item == gameObject);
		}
	}
}
