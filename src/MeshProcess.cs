/*
 * Base component for steps that each receive an IMesh through Process.
 */
using UnityEngine;

public abstract class MeshProcess : MonoBehaviour {
	public abstract void Process(IMesh mesh);
}
