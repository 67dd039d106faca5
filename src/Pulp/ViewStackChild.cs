using UnityEngine;
using UnityEngine.Events;

namespace Pulp {
	/// <summary>
	/// Attach to UI elements that are children of a ViewStack.
	/// </summary>
	public class ViewStackChild : MonoBehaviour, IRefreshable {
		ViewStack stack;
		
		/// <summary>
		/// Gets or sets the stack of which this UI element is a child.
		/// </summary>
		/// <value>The stack.</value>
		public ViewStack Stack {
			get {
				return stack;
			}
			set {
				if (value != stack) {
					if (stack != null) {
						stack.Deselect(this);
					}
					stack = value;
					// Queues a Refresh so the new stack picks up this child's current active
					// state.
					this.SetDirty();
				}
			}
		}
		
		public RefreshTime RefreshTime {
			get {
				// Refreshes run in LateUpdate, after active-state changes made during Update.
				return RefreshTime.LateUpdate;
			}
		}
		
		void OnEnable() {
			this.SetDirty();
		}
		
		void OnDisable() {
			this.SetDirty();
		}
		
		public void Refresh() {
			if (stack == null) {
				return;
			}
			
			// Activating this child selects it in the stack; deactivating or destroying it
			// deselects it.
			if (this != null && gameObject.activeSelf) {
				stack.Select(this);
			} else {
				stack.Deselect(this);
			}
		}
	}
}
