using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// Applies y = linearFactor * x + constantFactor to an incoming float and raises onInvoke with
	/// the result. The defaults of 1 and 0 pass the value through unchanged.
	/// </summary>
	public class LinearTransformFloatTrigger : MonoBehaviour
	{
		[SerializeField]
		private float constantFactor = 0;
		
		[Header("Parameters")]
		[SerializeField]
		private float linearFactor = 1;
		
		[Header("Events")]
		public FloatEvent onInvoke = new FloatEvent();

		public float LinearFactor
		{
			get{return linearFactor;}
			set{linearFactor = value;}
		}
		public float ConstantFactor
		{
			get{return constantFactor;}
			set{constantFactor = value;}
		}
		
		/// <summary>
		/// For example, linearFactor 2, constantFactor 1 and input 3 give 7.
		/// </summary>
		public void Invoke(float value)
		{
			onInvoke.Invoke(linearFactor * value + constantFactor);
		}
	}
}
