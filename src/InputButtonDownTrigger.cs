using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises onButtonDown on the frame the named button goes down.
/// </summary>
public class InputButtonDownTrigger : MonoBehaviour 
{
    //le nom du bouton
    [Header("Button name")]
    public string button;
    //l'event appele a chaque pression
    [Header("Event")]
    public UnityEvent onButtonDown = new UnityEvent();

    /// <summary>
    /// The button name must exist in the input settings, or GetButtonDown throws.
    /// </summary>
    void Update () 
	{
        //si on a appuye, on execute l'event
        if (Input.GetButtonDown(button))
        {
            onButtonDown.Invoke();
        }
	}
}
