using UnityEngine;
using ArabicSupport;

/// <summary>
/// Demonstrates Arabic text support with a GUIText.
/// </summary>
public class SetArabicTextExample : MonoBehaviour {
	/// <summary>
	/// The Arabic text.
	/// </summary>
	public string text;

	void Start () {
		// Shows the raw text above the fixed one, with Tashkeel and Hindu digits both off.
		GetComponent<GUIText>().text = "This sentence (wrong display):\n" + text + "\n\n" + "Will appear correctly as:\n" + ArabicFixer.Fix(text, false, false);
	}

	void Update () {
		
	}
}
