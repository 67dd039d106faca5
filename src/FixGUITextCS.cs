using UnityEngine;
using ArabicSupport;

/// <summary>
/// This script demonstrates supporting Arabic text when displaying a GUIText.
/// </summary>
public class FixGUITextCS : MonoBehaviour {
	/// <summary>
	/// The Arabic text.
	/// </summary>
	public string text;
	/// <summary>
	/// Whether or not to show Tashkeel characters - correctly positioned.
	/// </summary>
	public bool tashkeel = true;
	/// <summary>
	/// Whether or not to make numbers Hindu style (Eastern Arabic numbers) - as opposed to Arabic style.
	/// </summary>
	public bool hinduNumbers = true;

	/// <summary>
	/// The text is converted once here; later changes to text are not shown. A GUIText must be on
	/// the same GameObject.
	/// </summary>
	void Start () {
		gameObject.GetComponent<GUIText>().text = ArabicFixer.Fix(text, tashkeel, hinduNumbers);
	}

	void Update () {

	}
}
