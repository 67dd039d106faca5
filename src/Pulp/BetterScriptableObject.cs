using UnityEngine;

namespace Pulp {
	public abstract class BetterScriptableObject : ScriptableObject {
		// Properties
		/// <summary>
		/// Indicates whether or not to save the configuration made in play mode when exiting play mode.
		/// </summary>
		[SerializeField] bool keepPlayModeChanges;

		BetterScriptableObject playModeCopy;

		/// <summary>
		/// Hidden serialized flag telling the asset apart from its play-mode copy.
		/// </summary>
		[SerializeField, HideInInspector] bool isOriginal = true;

		/// <summary>
		/// Gets a value indicating whether this instance is the original or a play mode copy.
		/// </summary>
		/// <value><c>true</c> if this instance is original; otherwise, <c>false</c>.</value>
		public bool IsOriginal {
			get {
				return isOriginal;
			}
		}

		/// <summary>
		/// Gets a value indicating if this object is a Play Mode copy.
		/// </summary>
		/// <value><c>true</c> if this instance is a Play Mode copy, <c>false</c> otherwise.</value>
		public bool IsPlayModeCopy {
			get {
				return !isOriginal;
			}
		}
		
		/// <summary>
		/// Empty hooks, so subclasses can override them and call base safely.
		/// </summary>
		protected virtual void OnEnable() {
		}
		
		protected virtual void OnDisable() {
		}
	}
}
