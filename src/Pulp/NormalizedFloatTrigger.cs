/*
 * Maps an incoming value from the range [min, max] onto [0, 1] and raises onInvoke with the
 * result, clamping it to [0, 1] by default.
 */
using UnityEngine;

namespace Pulp
{
	public class NormalizedFloatTrigger : MonoBehaviour
	{
		[Header("Parameters")]
		[SerializeField]
		private float min = 0;
		[SerializeField]
		private float max = 1;
		[SerializeField]
		private bool clamp01 = true;
		
		[Header("Events")]
		[SerializeField]
		private FloatEvent onInvoke = new FloatEvent();

		public float Min
		{
			get{return min;}
			set{min = value;}
		}
		public float Max
		{
			get{return max;}
			set{max = value;}
		}
		public bool Clamp01
		{
			get{return clamp01;}
			set{clamp01 = value;}
		}
		
		/// <summary>
		/// SetMin and SetMax take ints so they can be driven by int events; the value is stored as
		/// a float.
		/// </summary>
		public void SetMin(int value)
		{
			Min = value;
		}
		public void SetMax(int value)
		{
			Max = value;
		}
		public void Invoke(int value)
		{
			Invoke((float)value);
		}
		public void Invoke(float value)
		{
			// For example, with min 10 and max 20, an input of 15 gives 0.5, and 25 gives 1.5,
			// which clamps to 1. Equal min and max divide by zero and give infinity or NaN.
			value = (value - min) / (max - min);
			if(clamp01)
			{
				value = Mathf.Clamp01(value);
			}
			onInvoke.Invoke(value);
		}
	}
}
