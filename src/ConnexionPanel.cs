/*
 * Gates the carousel behind a password typed into an input field. A match hides this panel, shows
 * the carousel and stores the password in PlayerPrefs. On the next Start, the stored value unlocks
 * the panel without typing.
 */
using UnityEngine;
using UnityEngine.UI;


public class ConnexionPanel : MonoBehaviour
{
    public InputField InputField;
    public Button button;
    public GameObject carouselPanel;

    public string password = "password";

    public void Start()
    {
        if (PlayerPrefs.HasKey("Password"))
        {
            string savepassword = PlayerPrefs.GetString("Password");
            VerifPassword(savepassword);
        }
        button.onClick.AddListener(ValidButton);
    }

    void ValidButton()
    {
        string pass = InputField.text;
        VerifPassword(pass);
    }

    void VerifPassword(string pass)
    {
        // A mismatch does nothing: no message is shown and the panel stays open.
        if (pass == password)
        {
            this.gameObject.SetActive(false);
            carouselPanel.SetActive(true);
            PlayerPrefs.SetString("Password", password);
        }
    }
}
