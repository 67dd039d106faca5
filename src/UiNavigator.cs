using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UiNavigator : MonoBehaviour 
{
	//$<summary>
	// Start screen.
	//$</summary>
    public UiScreen startScreen;
    //$<summary>
    // Current screen.
    //$</summary>
    private UiScreen currentScreen;
    //$<summary>
    // The screen list.
    //$</summary>
    public UiScreen[] screens = new UiScreen[0];
    //$<summary>
    // The screen navigation history.
    //$</summary>
    private static Stack navigationHistory = new Stack ();
	
	private void Start () 
	{
		
	}
	
	private void Update () 
	{
		
	}
	
	/// <summary>
	/// Every enable shows startScreen, so it must be assigned. The history is static, shared by all
	/// navigators and not cleared here.
	/// </summary>
	private void OnEnable ()
	{
		ResetNavigation ();
	}

    //$<summary>
    // Disables all screens in the list.
    //$</summary>
    private void DeactivateAllScreens ()
    {
        // Only screens in this array are hidden; any other UiScreen stays as it is.
        foreach (UiScreen screen in screens)
        {
            screen.gameObject.SetActive (false);
        }
    }
	//$<summary>
	// Reset the navigation to the starting screen.
	//$</summary>
    public void ResetNavigation ()
    {
        DisplayScreen (startScreen);
    }
	//$<summary>
	// Go to a new screen.
	//$</summary>
    public void NavigateTo (UiScreen screen)
    {
        // There is a current screen only after ResetNavigation has run on enable. It is pushed
        // before switching so that Back can return to it.
        if (currentScreen != null)
        {
            navigationHistory.Push (currentScreen);
            DisplayScreen (screen);
        }
        else
        {
            Debug.LogWarning ("[UiNavigator] NavigateTo: CurrentMenu is null");
        }
    }
   	//$<summary>
   	// Show the selected screen, by disabling the others.
   	//$</summary>
    private void DisplayScreen (UiScreen screen)
    {
        // Everything is hidden first, including the target if it is listed, and then the target
        // alone is re-enabled.
        DeactivateAllScreens ();
        screen.gameObject.SetActive (true);
        currentScreen = screen;
    }
	//$<summary>
	// Go back to the previously cached screen.
	//$</summary>
    public void Back ()
    {
        // With an empty history, the current screen is hidden but stays current, so nothing
        // remains visible.
        if (navigationHistory.Count == 0)
        {
            currentScreen.gameObject.SetActive (false);
        }
        else
        {
            DisplayScreen ((UiScreen)navigationHistory.Pop ());
        }
    }
}
