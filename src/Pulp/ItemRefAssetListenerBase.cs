/*
 * Subscribes to the onItemChange event of a target ItemRefAsset while enabled and routes each
 * value to OnItemChange. registeredTarget records which asset currently holds the subscription, so
 * retargeting or disabling removes it from the right asset.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public abstract class ItemRefAssetListenerBase<ITEM, EVENT, ASSET> : MonoBehaviour 
		where EVENT : UnityEvent<ITEM>, new()
		where ASSET : ItemRefAsset<ITEM, EVENT>
	{
		[Header("Target")]
		[SerializeField]
		private ASSET target = null;

		public ASSET Target
		{
			get { return target; }
			set
			{
				if (value == target) return;

				target = value;
				if (isActiveAndEnabled)
				{
					StartListening();
				}
			}
		}
		private ASSET registeredTarget = null;

		protected virtual void OnValidate()
		{
		}

		protected virtual void OnEnable()
		{
			StartListening();
		}

		protected virtual void OnDisable()
		{
			StopListening();
		}

		private void StartListening()
		{
			// When both are null this also returns, so enabling with no target calls nothing;
			// OnItemChange(default) runs only when a registered target is replaced by null.
			if (target == registeredTarget) return;

			StopListening();

			if (target != null)
			{
				target.onItemChange.AddListener(OnItemChange);
				registeredTarget = target;

				OnItemChange(target.Item);
			}
			else
			{
				OnItemChange(default(ITEM));
			}
		}

		private void StopListening()
		{
			if (registeredTarget != null)
			{
				registeredTarget.onItemChange.RemoveListener(OnItemChange);
				registeredTarget = null;
			}
		}

		protected abstract void OnItemChange(ITEM item);
	}
}
