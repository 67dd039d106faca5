/*
 * Holds one serialized boolean and fires onTrue or onFalse to report it. True and False fire only
 * on a real change, while ForceTrue and ForceFalse fire even when the value already matches.
 * Refresh replays the current value, and enabling the component always replays it, so listeners
 * start in step.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pulp
{
	public class BoolState : MonoBehaviour
	{
		[SerializeField]
		[FormerlySerializedAs("value")]
		private bool isTrue;

		public UnityEvent onTrue = new UnityEvent();

		public UnityEvent onFalse = new UnityEvent();

		public bool IsTrue
		{
			get
			{
				return this.isTrue;
			}
			set
			{
				// Assigning the current value again fires nothing.
				if (value != this.isTrue)
				{
					this.isTrue = value;
					this.Refresh();
				}
			}
		}

		private void OnValidate()
		{
			// Inspector edits during play mode replay the value; edit mode never fires.
			if (Application.isPlaying && base.isActiveAndEnabled)
			{
				this.Refresh();
			}
		}

		private void OnEnable()
		{
			this.Refresh();
		}

		public void True()
		{
			if (!this.isTrue)
			{
				this.isTrue = true;
				this.onTrue.Invoke();
			}
		}

		public void False()
		{
			if (this.isTrue)
			{
				this.isTrue = false;
				this.onFalse.Invoke();
			}
		}

		public void ForceTrue()
		{
			if (!this.isTrue)
			{
				this.isTrue = true;
			}
			this.onTrue.Invoke();
		}

		public void ForceFalse()
		{
			if (this.isTrue)
			{
				this.isTrue = false;
			}
			this.onFalse.Invoke();
		}

		public void Switch()
		{
			if (this.isTrue)
			{
				this.False();
			}
			else
			{
				this.True();
			}
		}

		public void Refresh()
		{
			if (this.isTrue)
			{
				this.onTrue.Invoke();
			}
			else
			{
				this.onFalse.Invoke();
			}
		}
	}
}
