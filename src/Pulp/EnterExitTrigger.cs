using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

using HeavyDutyInspector;

using Pulp;

namespace Pulp {

	/// <summary>
	/// Notifies if any game object has entered, but not exited yet and
	/// raises collided states. New colliders entering and exiting are
	/// raised during FixedUpdate.
	/// </summary>
	public class EnterExitTrigger : MonoBehaviour {

		[Header("Parameters")]
		public GameObjectCondition condition;

		[Header("Per Object Events")]
		public GameObjectEvent onObjectEnter = new GameObjectEvent();
		public GameObjectEvent onObjectExit = new GameObjectEvent();

		[Header("Collided State Events")]
		[FormerlySerializedAs("onBecomesCollided")]
		public UnityEvent onCollided = new UnityEvent();
		[FormerlySerializedAs("onBecomesEmpty")]
		public UnityEvent onEmpty = new UnityEvent();

		ArraySortedSet<GameObject> collided = new ArraySortedSet<GameObject>(new ItemComparer());
		ArraySortedSet<GameObject> previousCollided = new ArraySortedSet<GameObject>(new ItemComparer());

		bool forceTriggerCollidedState;

		bool refresh;

		public int CollidedCount {
			get { return previousCollided.Count; }
		}

		public IEnumerable<GameObject> CollidedObjects {
			get { return previousCollided; }
		}

		static int Compare(GameObject o1, GameObject o2) {
			return o1.GetInstanceID().CompareTo(o2.GetInstanceID());
		}

		void OnEnable() {
			refresh = true;
			forceTriggerCollidedState = true;
		}

		void Update() {
			refresh = true;
		}

		/// <summary>
		/// Change detection runs at most once per rendered frame, after the physics callbacks have
		/// filled collided.
		/// </summary>
		void FixedUpdate() {
			if (!refresh) return;
			refresh = false;

			// Temporary
			var c = collided;
			var p = previousCollided;

			// Detects changes 
			bool c0 = p.Count == 0;
			bool c1 = c.Count == 0;
			// Nothing inside before or now means no events unless a state event is forced, and the buffers are left as they are.
			if (c1 && c0 && !forceTriggerCollidedState) return;

			// Chanfe state
			previousCollided = c;
			// The buffers are swapped instead of copied: the new set becomes previousCollided and
			// the old one is cleared for reuse as collided.
			collided = p;

			// Detect object enters
			for (int i = c.Count - 1; i >= 0; i--) {
				GameObject o = c[i];
				if (!p.Contains(o)) {
					onObjectEnter.Invoke(o);
				}
			}

			// Detect object exits
			for (int i = p.Count - 1; i >= 0; i--) {
				GameObject o = p[i];
				if (!c.Contains(o)) {
					onObjectExit.Invoke(o);
				}
			}

			// Clear the list of collided objects
			collided.Clear();

			// Stop here if no changes
			if (c1 != c0 || forceTriggerCollidedState) {
				forceTriggerCollidedState = false;
				if (c1) {
					onEmpty.Invoke();
				} else {
					onCollided.Invoke();
				}
			}
		}

		void OnTriggerStay(Collider other) {	// Keep a hold/unhold pattern for future update, e.g. sweeping detection
			GameObject o = other.transform.gameObject;
			if (condition == null || condition.Test(o)) {
				// Stay is called every physics step, so objects are collected again each step; the
				// set ignores duplicates.
				collided.Add(o);
			}
		}

		void OnTriggerEnter(Collider other) {
			OnTriggerStay(other);
		}

		void OnTriggerExit(Collider other) {
			// Removed without checking the condition; removing an object that is not in the set
			// has no effect.
			collided.Remove(other.transform.gameObject);
		}

		class ItemComparer : IComparer<GameObject> {
			public int Compare(GameObject o1, GameObject o2) {
				return o1.GetInstanceID().CompareTo(o2.GetInstanceID());
			}
		}

	}

}
