/*
 * While enabled, repeats another BoolState's events on its own onTrue and onFalse;
 * registeredTarget records which state holds the listeners, so a target swapped at runtime is
 * detached before the new one is attached.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public class BoolStateListener : MonoBehaviour
	{
		[Header("Target")]
		[SerializeField]
		private BoolState target;

		private BoolState registeredTarget;

		[Header("Events")]
		public UnityEvent onTrue = new UnityEvent();

		public UnityEvent onFalse = new UnityEvent();

		public BoolState Target
		{
			get
			{
				return this.target;
			}
			set
			{
				if (value != this.target)
				{
					this.target = value;
					// While disabled the new target is only stored; OnEnable attaches it later.
					if (base.isActiveAndEnabled)
					{
						this.StartListening();
					}
				}
			}
		}

		private void OnValidate()
		{
		}

		private void OnEnable()
		{
			this.StartListening();
		}

		private void OnDisable()
		{
			this.StopListening();
		}

		private void StartListening()
		{
			// Returns when this exact target already holds the listeners, so they are never added
			// twice.
			if (this.target == this.registeredTarget)
			{
				return;
			}
			this.StopListening();
			if (this.target != null)
			{
				this.target.onTrue.AddListener(new UnityAction(this.OnTrue));
				this.target.onFalse.AddListener(new UnityAction(this.OnFalse));
				this.registeredTarget = this.target;
				// Fires once right away with the target's current value, so listeners learn the
				// state without waiting for its next change.
				if (this.target.IsTrue)
				{
					this.onTrue.Invoke();
				}
				else
				{
					this.onFalse.Invoke();
				}
			}
		}

		private void StopListening()
		{
			if (this.registeredTarget != null)
			{
				this.registeredTarget.onTrue.RemoveListener(new UnityAction(this.OnTrue));
				this.registeredTarget.onFalse.RemoveListener(new UnityAction(this.OnFalse));
				this.registeredTarget = null;
			}
		}

		public void OnTrue()
		{
			this.onTrue.Invoke();
		}

		public void OnFalse()
		{
			this.onFalse.Invoke();
		}
	}
}
