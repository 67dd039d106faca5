using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Pulp {
	/// <summary>
	/// Tool that allows to forward actions to its parent ViewStack.
	/// </summary>
	public class ParentViewStackController : MonoBehaviour {
		/// <summary>
		/// The parent stack.
		/// </summary>
		[SerializeField] ViewStack currentViewStack;
		
		/// <summary>
		/// Gets the parent stack.
		/// </summary>
		/// <value>The current view stack.</value>
		public ViewStack CurrentViewStack {
			// Falls back to the nearest ViewStack in the parents the first time it is read while
			// the serialized field is empty.
			get {
				if (currentViewStack == null) {
					currentViewStack = GetComponentInParent<ViewStack>();
				}
				return currentViewStack;
			}
		}
		
		/// <summary>
		/// Deselects the active child of the parent stack.
		/// </summary>
		public void SelectNone() {
			ViewStack parent = CurrentViewStack;
			if (parent != null) {
				parent.SelectNone();
			} else {
				Debug.LogErrorFormat(this, "[{0}.SelectNone()] No parent ViewStack", GetType().Name);
			}
		}
		
		/// <summary>
		/// Selects the next child of the parent stack.
		/// </summary>
		/// <param name="loop">Set to <c>true</c> if the stack activates its first child when the selection reaches its last child.</param>
		public void SelectNext(bool loop) {
			ViewStack parent = CurrentViewStack;
			if (parent != null) {
				parent.SelectNext(loop);
			} else {
				Debug.LogErrorFormat(this, "[{0}.SelectNext()] No parent ViewStack", GetType().Name);
			}
		}
	}
	
	/// <summary>
	/// A tool that shows one of its children at a time.
	/// </summary>
	public class ViewStack : MonoBehaviour {
		/// <summary>
		/// The selected view.
		/// </summary>
		[SerializeField] GameObject selectedView;
		
		/// <summary>
		/// The event triggered when the selected view changes.
		/// </summary>
		public UnityEngine.Events.UnityEvent onSelectedViewChanged;
		
		/// <summary>
		/// Holds the selection seen by OnValidate, so an Inspector edit can be told apart from the
		/// current state.
		/// </summary>
		GameObject lastSelectedView;
		
		/// <summary>
		/// Cleared once the selection is set through the property, so Start does not notify a
		/// second time.
		/// </summary>
		bool notifyOnStart = true;
		
		Dictionary<Transform, ViewStackChild> children = new Dictionary<Transform, ViewStackChild>();
		/// <summary>
		/// Second buffer that CheckChildren swaps with children, so no dictionary is allocated on
		/// every hierarchy change.
		/// </summary>
		Dictionary<Transform, ViewStackChild> newChildren = new Dictionary<Transform, ViewStackChild>();
		
		/// <summary>
		/// Gets or sets the selected view.
		/// </summary>
		/// <value>The selected view.</value>
		public GameObject SelectedView {
			get {
				return selectedView;
			}
			set {
				// Do not activate inactive views automatically as this would interfere with how UI animations deactivate UI components.
				if (value != selectedView) {
					// The old view is deactivated before the rest, so its change reaches
					// InternalSetSelectedView already in its final state.
					notifyOnStart = false;
					if (selectedView != null) {
						selectedView.SetActive(false);
					}
					InternalSetSelectedView(value);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the selected view's index.
		/// </summary>
		/// <value>Index.</value>
		public int SelectedIndex {
			get {
				return (selectedView != null) ? selectedView.transform.GetSiblingIndex() : -1;
			}
			set {
				// Unity's overloaded null check; it skips the work when this component has already
				// been destroyed.
				if (this != null) {
					Transform trans = transform;
					// Any index outside the children, including -1, clears the selection.
					if (value >= 0 && value < trans.childCount) {
						SelectedView = trans.GetChild(value).gameObject;
					} else {
						SelectedView = null;
					}
				}
			}
		}
		
		/// <summary>
		/// Sets the current view.
		/// </summary>
		/// <param name="view">View.</param>
		public void Select(GameObject view) {
			SelectedView = view;
		}
		
		/// <summary>
		/// Sets the current view.
		/// </summary>
		/// <param name="view">View.</param>
		public void Select(Component view) {
			Select((view != null) ? view.gameObject : null);
		}
		
		/// <summary>
		/// Deselect the specified view for the case it is selected.
		/// </summary>
		/// <param name="view">View.</param>
		public void Deselect(GameObject view) {
			if (selectedView == view) {
				SelectedView = null;
			}
		}
		
		/// <summary>
		/// Deselect the specified view for the case it is selected.
		/// </summary>
		/// <param name="view">View.</param>
		public void Deselect(Component view) {
			Deselect((view != null) ? view.gameObject : null);
		}
		
		/// <summary>
		/// Removes any selected view.
		/// </summary>
		public void SelectNone() {
			SelectedView = null;
		}
		
		/// <summary>
		/// Sets the current view to null if it already is the current one.
		/// </summary>
		/// <param name="view">View.</param>
		public void Switch(GameObject view) {
			// Reference comparison, so a destroyed view that still equals null under Unity's check
			// is not taken to be the selected one.
			if (object.ReferenceEquals(view, selectedView)) {
				SelectedView = null;
			} else {
				SelectedView = view;
			}
		}
		
		/// <summary>
		/// Selects the previous child.
		/// </summary>
		/// <param name="loop">Set to <c>true</c> if the stack activates its last child when the selection reaches its first child.</param>
		public void SelectPrevious(bool loop) {
			Transform _transform = transform;
			if (_transform.childCount == 0) {
				return;
			}
			
			int index = 0;
			if (selectedView != null) {
				// With nothing selected the index stays 0, so the first child is chosen.
				index = selectedView.transform.GetSiblingIndex() - 1;
			}
			
			if (index < 0) {
				if (loop) {
					index = _transform.childCount - 1;
				} else {
					return;
				}
			} 
			
			SelectedView = _transform.GetChild(index).gameObject;
		}
		
		/// <summary>
		/// Selects the next child.
		/// </summary>
		/// <param name="loop">Set to <c>true</c> if the stack activates its first child when the selection reaches its last child.</param>
		public void SelectNext(bool loop) {
			Transform _transform = transform;
			if (_transform.childCount == 0) {
				return;
			}
			
			int index = 0;
			if (selectedView != null) {
				// With nothing selected the index stays 0, so the first child is chosen.
				index = selectedView.transform.GetSiblingIndex() + 1;
			}
			
			if (index >= _transform.childCount) {
				if (loop) {
					index = 0;
				} else {
					return;
				}
			} 
			
			SelectedView = _transform.GetChild(index).gameObject;
		}
		
		/// <summary>
		/// Update the state of the children by activating the current one and deactivating the other ones.
		/// </summary>
		public void Refresh() {
			InternalSetSelectedView(selectedView);
		}

		/// <summary>
		/// Activates only the child equal to value and deactivates every other child; a value that
		/// is not a child leaves the selection null.
		/// </summary>
		void InternalSetSelectedView(GameObject value) {
			if (this == null) {
				return;
			}

			GameObject activeView = null;
			Transform _transform = transform;
			for (int i = _transform.childCount-1; i >= 0; i--) {
				GameObject child = _transform.GetChild(i).gameObject;
				if (child == value) {
					child.SetActive(true);
					activeView = child;
				} else {
					child.SetActive(false);
				}
			}
			// The event fires only when the effective selection really changes.
			if (activeView != selectedView) {
				selectedView = activeView;
				onSelectedViewChanged.Invoke();
			}
			lastSelectedView = selectedView;
		}
		
		void Start() {
			CheckChildren();
			if (notifyOnStart) {
				GameObject value = selectedView;
				// Clears the field first so the comparison inside InternalSetSelectedView sees a
				// change and raises the start notification.
				selectedView = null;
				InternalSetSelectedView(value);
			}
		}
		
		void OnEnable() {
			InternalSetSelectedView(selectedView);
		}
		
		void OnValidate() {
			if (!isActiveAndEnabled) {
				return;
			}
			
			// An Inspector edit is routed through the property: the old value is restored first so
			// that the old view gets deactivated.
			if (selectedView != lastSelectedView) {
				GameObject newView = selectedView;
				selectedView = lastSelectedView;
				SelectedView = newView;
			} else if (selectedView == null) {
				InternalSetSelectedView(null);
			}
		}
		
		void Update() {
			// A view deactivated from outside counts as deselected.
			if (selectedView != null && !selectedView.activeSelf) {
				SelectedView = null;
			}
		}
		
		void OnTransformChildrenChanged() {
			CheckChildren();
		}

		/// <summary>
		/// Gives each child exactly one ViewStackChild, destroys those of removed children, and
		/// clears the selection if its view is no longer a child.
		/// </summary>
		void CheckChildren() {
			Transform _transform = transform;
			newChildren.Clear();
			for (int i = _transform.childCount-1; i >= 0; i--) {
				Transform child = _transform.GetChild(i);
				if (child == null) {
					continue;
				}
				
				ViewStackChild viewStackChild;
				if (children.TryGetValue(child, out viewStackChild)) {
					children.Remove(child);
				} else {
					// Children without a ViewStackChild get one added, so that activating a child
					// directly also selects it.
					viewStackChild = child.gameObject.AddComponent<ViewStackChild>();
					viewStackChild.Stack = this;
				}
				newChildren.Add(child, viewStackChild);
			}
			
			foreach (KeyValuePair<Transform, ViewStackChild> pair in children) {
				ViewStackChild viewStackChild = pair.Value;
				if (viewStackChild != null) {
					Destroy(viewStackChild);
				}
			}
			
			children.Clear();
			
			Dictionary<Transform, ViewStackChild> aux = children;
			children = newChildren;
			newChildren = aux;
			
			// A selected view that has been moved away from this stack is deselected.
			if (selectedView != null && !children.ContainsKey(selectedView.transform)) {
				SelectedView = null;
			}
		}
	}
}
