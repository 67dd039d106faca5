using UnityEngine;
using UnityEngine.Events;

namespace Pulp {
	public abstract class DefaultableBehaviour<SELF> : MonoBehaviour where SELF : DefaultableBehaviour<SELF> {
		[Header("Defaultable Behaviour")]
		/// <summary>
		/// Determines the action performed at Awake.
		/// </summary>
		public DefaultableBehaviourAwakeAction awakeAction;
		
		/// <summary>
		/// Determines whether to prevent destruction of the game object (if it becomes the default instance).
		/// </summary>
		public bool dontDestroyOnLoadIfDefault = false;
		
		/// <summary>
		/// Determines whether to destroy the game object if is not the default instance.
		/// </summary>
		public bool destroyIfNotDefault = false;
		
		/// <summary>
		/// A separate static field exists for each closed SELF type, so each subclass has its own
		/// default.
		/// </summary>
		static SELF defaultInstance = null;
		/// <summary>
		/// Singleton access to default instance.
		/// </summary>
		public static SELF Default {
			get {
				return defaultInstance;
			}
			protected set {
				if (value != DefaultableBehaviour<SELF>.defaultInstance) {
					SELF old = DefaultableBehaviour<SELF>.defaultInstance;
					// Assigned before the callbacks, so they already see the new default.
					DefaultableBehaviour<SELF>.defaultInstance = value;
					if (old != null) {
						// This may destroy the previous default when destroyIfNotDefault is set on
						// it.
						old.OnNoMoreDefault();
					}
					if (value != null) {
						value.OnBecomesDefault();
					}
					onDefaultInstanceChanged.Invoke();
				}
			}
		}
		
		/// <summary>
		/// Triggered when the default instance changes.
		/// </summary>
		public static UnityEvent onDefaultInstanceChanged = new UnityEvent();
		
		/// <summary>
		/// Defines behaviour at Awake.
		/// </summary>
		/// <returns>False if the game object is destroyed, true otherwise.</returns>
		protected virtual bool Awake() {
			switch (awakeAction) {
			case DefaultableBehaviourAwakeAction.AlwaysSetAsDefault:
				Default = (SELF) this;
				break;
			case DefaultableBehaviourAwakeAction.SetAsDefaultIfNoDefault:
				if (Default == null) {
					Default = (SELF) this;
				}
				break;
			}
			
			// With awakeAction left at any other value, this instance stays non-default and is
			// destroyed when the flag is set.
			if (destroyIfNotDefault && Default != this) {
				Destroy(gameObject);
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Defines behaviour at game object destruction (resets the default instance to null, if needed).
		/// </summary>
		protected virtual void OnDestroy() {
			if (Default == this) {
				Default = null;
			}
		}
		
		/// <summary>
		/// Defines the behaviour when this object becomes the default instance.
		/// </summary>
		protected virtual void OnBecomesDefault() {
			if (dontDestroyOnLoadIfDefault) {
				DontDestroyOnLoad(gameObject);
			}
		}
		
		/// <summary>
		/// Defines the behaviour when this object is no longer the default instance.
		/// </summary>
		protected virtual void OnNoMoreDefault() {
			// Checks that the object still exists, because this can run during destruction.
			if (destroyIfNotDefault && this != null) {
				Destroy(gameObject);
			}
		}
		
		/// <summary>
		/// Sets this instance as default instance.
		/// </summary>
		public void SetAsDefault() {
			Default = (SELF) this;
		}
	}
}
