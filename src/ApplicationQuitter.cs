/*
 * Invokes the static onQuit callback, if set, before asking the application to quit.
 */
using UnityEngine;

public class ApplicationQuitter : MonoBehaviour {
	// Static event
	public static System.Action onQuit;
	
	public void Quit() {
		if (onQuit != null) {
			onQuit();
		}
		Application.Quit();
	}
	
	public void CancelQuit() {
		Application.CancelQuit();
	}
}
