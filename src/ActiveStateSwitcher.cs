/*
 * Toggles the own active flag of this or another game object, ignoring null targets.
 */
using UnityEngine;

public class ActiveStateSwitcher : MonoBehaviour {
	public void SwitchSelfActiveState() {
		SwitchActiveState(gameObject);
	}
	
	public void SwitchActiveState(GameObject target) {
		if (target != null) {
			target.SetActive(!target.activeSelf);
		}
	}
}
