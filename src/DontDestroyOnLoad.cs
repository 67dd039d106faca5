/*
 * Keeps its game object alive across scene loads once Start runs.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {
	void Start() {
		DontDestroyOnLoad(gameObject);
	}
}
