using UnityEngine;
public class UiScreenSwitcher : MonoBehaviour 
{
	//$<summary>
	// A reference to the UI navigation.
	//$</summary>
    public UiNavigator navigator;
	//$<summary>
	// The screen to switch to.
	//$</summary>
    public UiScreen targetScreen;
	public void Start () 
	{
	}
	//$<summary>
	// Try to switch to the target screen.
	//$</summary>
	public void Switch () 
	{
        // The navigator must be assigned by hand; there is no parent lookup here.
        if (navigator != null && targetScreen != null) 
        {
            navigator.NavigateTo (targetScreen);
        }
	}
	
}
