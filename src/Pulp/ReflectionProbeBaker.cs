using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// A simple component to call ReflectionProbe.RenderProbe in a Object.onValueChange listener
	/// </summary>
	public class ReflectionProbeBaker : MonoBehaviour
	{
		public void Bake(ReflectionProbe probe)
		{
			probe.RenderProbe();
		}
	}
}
