using UnityEngine;
using UnityEngine.Events;

namespace Pulp {
	/// <summary>
	/// Triggers events when the selected view of the target stack changes.
	/// </summary>
	public class ViewStackListener : MonoBehaviour {
		/// <summary>
		/// The stack.
		/// </summary>
		[Header("Target")]
		[SerializeField] ViewStack target;
		
		/// <summary>
		/// Holds the stack actually subscribed to, so the listener can be removed even after target
		/// changes.
		/// </summary>
		ViewStack registeredTarget;
		
		[Header("Events")]
		/// <summary>
		/// Triggered when the selected view changes.
		/// </summary>
		public UnityEvent onSelectedViewChanged = new UnityEvent();
		
		/// <summary>
		/// Gets or sets the stack that this object is listening to.
		/// </summary>
		/// <value>The stack.</value>
		public ViewStack Target {
			get {
				return target;
			}
			set {
				if (value == target) {
					return;
				}
				target = value;
				// While disabled, only the field changes; OnEnable subscribes later.
				if (isActiveAndEnabled) {
					StartListening();
				}
			}
		}
		
		void OnValidate() {
		}
		
		void OnEnable() {
			StartListening();
		}
		
		void OnDisable() {
			StopListening();
		}
		
		void StartListening() {
			// Already subscribed to this stack, so re-subscribing would register the handler
			// twice.
			if (target == registeredTarget) {
				return;
			}
			StopListening();
			
			if (target != null) {
				// Subscription does not invoke the event, so listeners only hear about later
				// changes.
				target.onSelectedViewChanged.AddListener(OnSelectedViewChanged);
				registeredTarget = target;
			}
		}
		
		void StopListening() {
			if (registeredTarget != null) {
				registeredTarget.onSelectedViewChanged.RemoveListener(OnSelectedViewChanged);
				registeredTarget = null;
			}
		}
		
		void OnSelectedViewChanged() {
			onSelectedViewChanged.Invoke();
		}
	}
}
