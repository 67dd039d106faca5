using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// Multiplies a value by scaleFactor and rounds it to an int in the chosen way before raising
	/// onIntScaled.
	/// </summary>
	public class IntScaler : MonoBehaviour
	{
		public enum RoundMethod
		{
			Floor = 0,
			Round = 1,
			Ceil = 2,
		}
		
		[SerializeField]
		private RoundMethod roundMethod;
		[SerializeField]
		private float scaleFactor;
		
		[SerializeField]
		private IntEvent onIntScaled = new IntEvent();
		
		/// <summary>
		/// Setter-only property, so assigning a value is the same as calling Invoke(float).
		/// </summary>
		public float ScaleMultiplier
		{
			set{Invoke(value);}
		}
		
		public void Invoke(int value)
		{
			Invoke((float)value);
		}
		/// <summary>
		/// For example, a factor of 0.5 and an input of 5 give 2.5, which becomes 2 with Floor, 3
		/// with Ceil, and 2 with Round, because Mathf.RoundToInt sends halves to the even integer.
		/// An enum value outside the three cases raises no event.
		/// </summary>
		public void Invoke(float value)
		{
			float scaled = value * scaleFactor;
			switch(roundMethod)
			{
				case RoundMethod.Floor:
					onIntScaled.Invoke(Mathf.FloorToInt(scaled));
					break;
				case RoundMethod.Round:
					onIntScaled.Invoke(Mathf.RoundToInt(scaled));
					break;
				case RoundMethod.Ceil:
					onIntScaled.Invoke(Mathf.CeilToInt(scaled));
					break;
			}
		}
	}
}
