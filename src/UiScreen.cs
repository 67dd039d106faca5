/*
 * Empty marker component; UiNavigator shows a screen by toggling its GameObject.
 */
using UnityEngine;
public class UiScreen : MonoBehaviour 
{

	private void Start () {
	
	}
	
	private void Update () {
	
	}
}
