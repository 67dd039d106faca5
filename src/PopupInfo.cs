/*
 * Info popup: SetPopup fills the title, description and link. The link button, wired in Start,
 * logs the stored URL to analytics and opens it, but only when the URL is non-empty.
 * OnZoomClickEvent is an argument-less UnityEvent that listeners can subscribe to.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupInfo : MonoBehaviour
{
	public class ZoomClickEvent: UnityEvent
	{}

	public Image headerImg;
	public Button linkButton;
	public PopupCadenas popupCadenas;
	public Text titleText;
	public Text descriptionText;

	public ZoomClickEvent OnZoomClickEvent = new ZoomClickEvent();

	private string url;

    // Start is called before the first frame update
    void Start()
    {
        linkButton.onClick.AddListener(LinkButtonClick);
    }

	public void SetPopup(string title, string description, string _url)
	{
		titleText.text = title;
		descriptionText.text = description;
		url = _url;
	}

	private void LinkButtonClick()
	{
		if( !string.IsNullOrEmpty(url) )
        {
			ZenlevikAnalytics.instance.OpenLink(url);
			Application.OpenURL(url);
        }
	}
}
