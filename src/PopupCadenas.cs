/*
 * Password popup that toggles a view lock. The padlock button opens it and cancel closes it.
 * Validate compares the typed text with password and, on a match, flips lockView. Locking hides
 * the return buttons, swaps the padlock sprite and texts, and locks MachineManager onto whichever
 * of product, machine or carousel is current. Unlocking restores those buttons and clears all
 * three locks. Opening, closing, locking and unlocking are each reported to ZenlevikAnalytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCadenas : MonoBehaviour
{
    /// <summary>
    /// Compared verbatim with the input text, so case and whitespace both matter.
    /// </summary>
    public string password = "0000";

    public InputField passwordInput;
    public Button cancelButton;
    public Button validButton;
    public Button cadenasButton;
    public Button returnButton;
    public Sprite openCadenas;
    public Sprite closeCadenas;
    public GameObject textLock;
    public GameObject textUnlock;

    /// <summary>
    /// False means the view is free, so the next valid password locks it; true means the next valid
    /// password unlocks it.
    /// </summary>
    private bool lockView = false;

    // Start is called before the first frame update
    void Start()
    {
        // Start keeps running after the popup deactivates itself, so the listeners below are still
        // registered. Since Start runs only once, reopening never adds duplicate listeners.
        this.gameObject.SetActive(false);
        textUnlock.SetActive(false);

        cadenasButton.onClick.AddListener(ClickCadenas);
        cancelButton.onClick.AddListener(ClickCancel);
        validButton.onClick.AddListener(ClickValid);
    }

    private void OnEnable()
    {
        // Clears the field each time the popup is shown, so an earlier entry is never submitted
        // again.
        passwordInput.text = string.Empty;
    }

    void ActivePopup(bool enable)
    {
        this.gameObject.SetActive(enable);
        if (enable)
            ZenlevikAnalytics.instance.LockPanel("Open");
        else
            ZenlevikAnalytics.instance.LockPanel("Close");
    }

    void ClickCadenas()
    {
        ActivePopup(true);
    }

    void ClickCancel()
    {
        ActivePopup(false);
    }
    void ClickValid()
    {
        // A wrong or empty entry does nothing and leaves the popup open for another try.
        if (!string.IsNullOrEmpty(passwordInput.text) && passwordInput.text == password)
        {
            if (lockView)
            {
                lockView = false;
                returnButton.gameObject.SetActive(true);
                // The main-menu return button comes back only when neither a product nor a machine
                // is zoomed.
                if (!MachineManager.instance.ProduitZoom && !MachineManager.instance.MachineZoom)
                    MachineManager.instance.btnReturnMainMenu.gameObject.SetActive(true);

                cadenasButton.GetComponent<Image>().sprite = openCadenas;
                textUnlock.SetActive(false);
                textLock.SetActive(true);
                MachineManager.instance.LockOnProduit(false);
                MachineManager.instance.LockOnMachine(false);
                // All three locks are cleared regardless of which one was set, so unlocking does
                // not depend on the zoom state having stayed the same.
                MachineManager.instance.LockOnCarousel(false);

                ZenlevikAnalytics.instance.LockPanel("Unlock view");
            }
            else
            {
                lockView = true;
                returnButton.gameObject.SetActive(false);
                MachineManager.instance.btnReturnMainMenu.gameObject.SetActive(false);
                cadenasButton.GetComponent<Image>().sprite = closeCadenas;
                textUnlock.SetActive(true);
                textLock.SetActive(false);
                // Product zoom takes precedence over machine zoom, matching the order
                // AutoRotationManager uses. The analytics entry receives the product object's
                // name, the machine's machineName, or the active scene's name.
                if (MachineManager.instance.ProduitZoom)
                {
                    MachineManager.instance.LockOnProduit(true);

                    ZenlevikAnalytics.instance.LockViewOn(MachineManager.instance.SelectedProduitBehaviour.name);
                }
                else if (MachineManager.instance.MachineZoom)
                {
                    MachineManager.instance.LockOnMachine(true);
                    ZenlevikAnalytics.instance.LockViewOn(MachineManager.instance.SelectedMachineBehaviour.machineName);
                }
                else
                {
                    MachineManager.instance.LockOnCarousel(true);
                    ZenlevikAnalytics.instance.LockViewOn(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                }

            }

            // Closing directly here, rather than through ActivePopup, sends no "Close" analytics
            // event after a successful entry.
            this.gameObject.SetActive(false);
        }
    }

    public void EnableButtonCadenas(bool enable)
    {
        cadenasButton.gameObject.SetActive(enable);
    }
}
