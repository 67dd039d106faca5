/*
 * Raises events when a configured key is pressed and released together with required modifier
 * states. Each modifier can be ignored, required held, or required released, and CheckModifiers
 * tests them all against current input. With a key set, modifiers are checked only at the press,
 * and the release event fires only for a press that passed. With no key, the modifier combination
 * itself acts as the key: the down event fires when it starts matching and the up event when it
 * stops.
 */
using UnityEngine;
using UnityEngine.Events;

public class InputKeyListener : MonoBehaviour 
{
    //Etats possibles des modifiers
    public enum ModifierMode { Ignored, Down, Up }

    //touche principale
    [Header("Trigger key")]
    public KeyCode key;

    //modifiers
    [Header("Modifiers")]
    public ModifierMode ctrl;
    public ModifierMode alt;
    public ModifierMode shift;
    public ModifierMode altGr;
    public ModifierMode command;
    public ModifierMode appleOrWindows;

    //variable pour savoir si on a appuye sur la touche
	bool isDown = false;

    //les events a appeles
    [Header("Events")]
    public UnityEvent onKeyDown = new UnityEvent();
    public UnityEvent onKeyUp = new UnityEvent();

    void Update () 
	{
        //si on a selectionne une touche
		if (key != KeyCode.None) {
            //si on appuie sur la touche
			if (Input.GetKeyDown(key)) 
			{
                //il faut que tous les modifiers soient corrects parmi les autres qui sont disponibles
				if (CheckModifiers ()) 
				{
                    isDown = true;
                    onKeyDown.Invoke();
				}
			} 
			else if (Input.GetKeyUp (key) && isDown)
			{
                // The isDown guard keeps a release from firing onKeyUp when its press failed the
                // modifier check.
                isDown = false;
                onKeyUp.Invoke();
			}
		}
        //sinon on check juste les modifiers
		else 
		{
			// Compares the last reported state with the current match, so each event fires once
			// per transition; if every modifier is Ignored, the match is always true and onKeyDown
			// fires on the first frame only.
			if (isDown != CheckModifiers ()) {
                (isDown ? onKeyUp : onKeyDown).Invoke();
                isDown = !isDown;
			}
		}
	}
    //fonction qui verifie si tous les modifiers sont conforme
	bool CheckModifiers()
    {
        //ctrl
        if (ctrl != ModifierMode.Ignored)
        {
            // Down needs either the left or the right key held; Up needs both released.
            bool ctrlInput = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            ModifierMode expected = ctrlInput ? ModifierMode.Down : ModifierMode.Up;
            if (ctrl != expected)
            {
                return false;
            }
        }
        if (alt != ModifierMode.Ignored)
        {
            bool altInput = (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt));
            ModifierMode expected = altInput ? ModifierMode.Down : ModifierMode.Up;
            if (alt != expected)
            {
                return false;
            }
        }
        if (shift != ModifierMode.Ignored)
        {
            bool shiftInput = (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));
            ModifierMode expected = shiftInput ? ModifierMode.Down : ModifierMode.Up;
            if (shift != expected)
            {
                return false;
            }
        }
        if (altGr != ModifierMode.Ignored)
        {
            bool altGrInput = Input.GetKey(KeyCode.AltGr);
            ModifierMode expected = altGrInput ? ModifierMode.Down : ModifierMode.Up;
            if (altGr != expected)
            {
                return false;
            }
        }
        if (command != ModifierMode.Ignored)
        {
            bool commandInput = Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
            ModifierMode expected = commandInput ? ModifierMode.Down : ModifierMode.Up;
            if (command != expected)
            {
                return false;
            }
        }
        if (appleOrWindows != ModifierMode.Ignored)
        {
            // Apple and Windows keys count as one modifier: any of the four held makes it Down.
            bool appleOrWindowsInput = Input.GetKey(KeyCode.LeftApple) || Input.GetKey(KeyCode.RightApple) || Input.GetKey(KeyCode.LeftWindows) || Input.GetKey(KeyCode.RightWindows);
            ModifierMode expected = appleOrWindowsInput ? ModifierMode.Down : ModifierMode.Up;
            if (appleOrWindows != expected)
            {
                return false;
            }
        }
        return true;
    }
}
