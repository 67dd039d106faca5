using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	/// <summary>
	/// Base for named components that push a stored value through a UnityEvent. The value is pushed
	/// in Start and on every OnValidate, so listeners receive it at startup and after each
	/// inspector change.
	/// </summary>
	[ExecuteInEditMode]
	public abstract class SetupParameter : MonoBehaviour
	{
		[SerializeField]
		private string paramName;
		
		public string ParamName { get{return paramName;}}
		
		public abstract void Invoke();
		
		/// <summary>
		/// Sets every persistent listener to RuntimeOnly, so those listeners fire only in play
		/// mode. It always returns true.
		/// </summary>
		public bool CheckPersistentListenersState()
		{
			UnityEventBase evt = OnSetValueEvent;
			for(int i = evt.GetPersistentEventCount()-1 ; i >= 0 ; i--)
			{
				evt.SetPersistentListenerState(i, UnityEventCallState.RuntimeOnly);
			}
			return true;
		}
		
		protected abstract UnityEventBase OnSetValueEvent { get; }
		
		
		void Start()
		{
			Invoke();
		}
		void OnValidate()
		{
			Invoke();
		}
	}
}
