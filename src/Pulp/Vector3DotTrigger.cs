/*
 * Raises onInvoke with the dot product of two stored vectors; for example, (1,2,3) and (4,5,6)
 * give 32. The property setters recompute only when the value changes and autoInvoke is on, while
 * the SetXAndInvoke methods always recompute.
 */
using UnityEngine;

namespace Pulp
{
	public class Vector3DotTrigger : MonoBehaviour
	{
		[Header("Parameters")]
		[SerializeField]
		private Vector3 v1 = new Vector3();
		[SerializeField]
		private Vector3 v2 = new Vector3();
		
		[SerializeField]
		private bool autoInvoke = true;
		
		[Header("Events")]
		
		public FloatEvent onInvoke = new FloatEvent();
		
		public Vector3 V1
		{
			get{return v1;}
			set
			{
				// Unity's Vector3 comparison is approximate, so a change of about 1e-5 or less
				// counts as no change and does not fire.
				if(value != v1)
				{
					v1 = value;
					if(autoInvoke)
					{
						Invoke();
					}
				}
			}
		}
		public Vector3 V2
		{
			get{return v2;}
			set
			{
				if(value != v2)
				{
					v2 = value;
					if(autoInvoke)
					{
						Invoke();
					}
				}
			}
		}
		
		public bool AutoInvoke
		{
			get{return autoInvoke;}
			set
			{
				// Switching autoInvoke on fires immediately with the current vectors. Switching it
				// off fires nothing.
				if(value != autoInvoke)
				{
					autoInvoke = value;
					if(autoInvoke)
					{
						Invoke();
					}
				}
			}
		}
		
		public void Invoke()
		{
			onInvoke.Invoke(Vector3.Dot(v1, v2));
		}
		
		/// <summary>
		/// Recomputes even when the value is unchanged or autoInvoke is off.
		/// </summary>
		public void SetV1AndInvoke(Vector3 value)
		{
			v1 = value;
			Invoke();
		}
		public void SetV2AndInvoke(Vector3 value)
		{
			v2 = value;
			Invoke();
		}
	}
}
