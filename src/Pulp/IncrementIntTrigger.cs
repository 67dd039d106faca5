using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// Adds increment to an incoming int and raises onInvoke with the sum; for example, 5 with the
	/// default increment of 1 gives 6.
	/// </summary>
	public class IncrementIntTrigger : MonoBehaviour
	{
		[SerializeField]
		private int increment = 1;
		
		public IntEvent onInvoke = new IntEvent();
		
		public int Increment
		{
			get{return increment;}
			set{increment = value;}
		}
		
		public void Invoke(int value)
		{
			onInvoke.Invoke(value + increment);
		}
	}
}
