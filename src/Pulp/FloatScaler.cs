/*
 * Multiplies an incoming float by scaleFactor and raises onFloatScaled with the product; for
 * example, a factor of 2 and an input of 3 give 6.
 */
using System;
using UnityEngine;

namespace Pulp
{
	public class FloatScaler : MonoBehaviour
	{
		[SerializeField]
		private float scaleFactor;
		
		[SerializeField]
		private FloatEvent onFloatScaled = new FloatEvent();
		
		public float ScaleFactor
		{
			get{return scaleFactor;}
			set{scaleFactor = value;}
		}
		
		/// <summary>
		/// Setter-only property, so assigning a value works like calling Invoke with it.
		/// </summary>
		[Obsolete("Use Invoke instead")]
		public float ScaleMultiplier
		{
			set{Invoke(value);}
		}
		
		public void Invoke(float value)
		{
			onFloatScaled.Invoke(scaleFactor * value);
		}
	}
}
