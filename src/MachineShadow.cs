/*
 * Shows or hides a machine's optional shadow object. The property is a second name for the same
 * field, and a missing object is skipped.
 */
using UnityEngine;

public class MachineShadow : MonoBehaviour
{
    public GameObject shadowMachine;
    public GameObject machineShadow { get => shadowMachine;set => shadowMachine = value; }

    public void EnableShadowMachine(bool enable)
    {
        if(shadowMachine != null)
        {
            if (enable)
            {
                shadowMachine.gameObject.SetActive(true);
            }
            else
            {
                shadowMachine.gameObject.SetActive(false);
            }
        }
    }
}
