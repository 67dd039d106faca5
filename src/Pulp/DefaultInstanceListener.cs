/*
 * Relays changes of a DefaultableBehaviour's static default instance into a serialized event
 * carrying the new default. Enabling subscribes to the shared static event and, when it
 * subscribes, reports the current default at once; disabling unsubscribes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp {
	public abstract class DefaultInstanceListener<T, EVENT> : MonoBehaviour where T: DefaultableBehaviour<T> where EVENT: UnityEvent<T>, new() {
		UnityEvent listenedEvent;
		
		public EVENT onDefaultInstanceChanged = new EVENT();
		
		void OnEnable() {
			StartListening();
		}
		
		void OnDisable() {
			StopListening();
		}
		
		void StartListening() {
			UnityEvent newEvent = DefaultableBehaviour<T>.onDefaultInstanceChanged;
			// Skips when already hooked to this event, so no duplicate listener is added.
			if (newEvent == listenedEvent) {
				return;
			}

			StopListening();
			if (newEvent != null) {
				newEvent.AddListener(OnDefaultInstanceChanged);
				listenedEvent = newEvent;
			}
			
			OnDefaultInstanceChanged();
		}
		
		void StopListening() {
			if (listenedEvent != null) {
				listenedEvent.RemoveListener(OnDefaultInstanceChanged);
				listenedEvent = null;
			}
		}
		
		void OnDefaultInstanceChanged() {
			onDefaultInstanceChanged.Invoke(DefaultableBehaviour<T>.Default);
		}
	}
}
