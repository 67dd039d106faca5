/*
 * Swaps which Image a Button uses as its target graphic. SwitchImageButton hides the current
 * target graphic and then assigns a new one: the carousel-return image while TransitionToMainMenu
 * is true, otherwise the machine-return image. It then shows the new image. The flag is never
 * changed in this class; callers set it through the TransitionToMainMenu property, and can replace
 * either image through the two setter properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonImageSelect : MonoBehaviour
{
    public Image transitionMachineReturn;
    public Image transitionCarrouselReturn;
    private bool transitionToMainMenu = true;
    public void SwitchImageButton()
    {
        if (transitionToMainMenu)
        {
            // The old graphic must be hidden before reassignment, because after the swap it is no
            // longer reachable through targetGraphic and would stay visible.
            gameObject.GetComponent<Button>().targetGraphic.gameObject.SetActive(false);
            gameObject.GetComponent<Button>().targetGraphic = transitionCarrouselReturn;
            gameObject.GetComponent<Button>().targetGraphic.gameObject.SetActive(true);
        }
        else
        {
            gameObject.GetComponent<Button>().targetGraphic.gameObject.SetActive(false);
            gameObject.GetComponent<Button>().targetGraphic = transitionMachineReturn;
            gameObject.GetComponent<Button>().targetGraphic.gameObject.SetActive(true);
        }

    }

    public Image setImageButtonMachine
    {
        get
        {
            return transitionMachineReturn;
        }
        set 
        {
            transitionMachineReturn = value;
        }
    }

    public Image setImageButtonCarrousel
    {
        get
        {
            return transitionCarrouselReturn;
        }
        set
        {
            transitionCarrouselReturn = value;
        }
    }

    public bool TransitionToMainMenu
    {
        get
        {
            return transitionToMainMenu;
        }
        set
        {
            transitionToMainMenu = value;
        }
    }
}
