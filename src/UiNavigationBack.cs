using UnityEngine;
public class UiNavigationBack : MonoBehaviour 
{
	//$<summary>
	// A reference to the navigation UI.
	//$</summary>
	public UiNavigator navigator;
	
	public void Start ()
	{
		
	}
	//$<summary>
	// Go back one page in the UI navigator.
	//$</summary>
	public void Back ()
	{
		// Without an assigned navigator, the call does nothing.
		if (navigator != null) 
		{
			navigator.Back ();
		}
		
	}

}
