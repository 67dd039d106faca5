using System.Collections.Generic;
using UnityEngine;

/**
 * This processes is made up of several subprocesses.
 */
public class CompositeMeshProcess : MeshProcess {

	/// <summary>
	/// Steps run in list order, each seeing the previous step's result.
	/// </summary>
	public List<MeshProcess> steps;

	public override void Process(IMesh mesh) {
		for (int i = 0; i < steps.Count; ++i) {
			steps[i].Process(mesh);
		}
	}
}
