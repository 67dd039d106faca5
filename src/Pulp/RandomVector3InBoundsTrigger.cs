using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// Produces a random Vector3 whose axes are drawn independently from min to max.
	/// </summary>
	public class RandomVector3InBoundsTrigger : MonoBehaviour
	{
		[Header("Parameters")]
		public Vector3 min;
		public Vector3 max;
		
		[Header("Events")]
		public Vector3Event onInvoke = new Vector3Event();
		
		public void Invoke()
		{
			onInvoke.Invoke(GetRandomVector3());
		}
		
		/// <summary>
		/// Uses the float overload of Random.Range, so both ends are included on each axis.
		/// </summary>
		public Vector3 GetRandomVector3()
		{
			return new Vector3(
				Random.Range(min.x, max.x),
				Random.Range(min.y, max.y),
				Random.Range(min.z, max.z)
			);
		}
	}
}
