using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Relays a Slider's onValueChanged through its own onValueChanged while the component is enabled,
/// re-subscribing when the slider is replaced.
/// </summary>
public class SliderListener : MonoBehaviour
{
	[Header("Target")]
	[SerializeField]
	private Slider slider;
	/// <summary>
	/// Records the slider that currently holds the listener, so it can be removed after slider has
	/// been reassigned.
	/// </summary>
	private Slider registeredSlider;
	
	[Header("Events")]
	public FloatEvent onValueChanged = new FloatEvent();
	
	public Slider Slider
	{
		get{return slider;}
		// Reassigning the same slider does nothing. A new one is subscribed at once only while the
		// component is active and enabled.
		set
		{
			if(value == slider)
				return;
			
			slider = value;
			if(isActiveAndEnabled)
			{
				StartListening();
			}
		}
	}
	
	void OnValidate()
	{
	}
	void OnEnable()
	{
		StartListening();
	}
	void OnDisable()
	{
		StopListening();
	}
	
	/// <summary>
	/// Removes any earlier subscription first, so a listener is never added twice. It then sends
	/// the slider's current value immediately.
	/// </summary>
	void StartListening()
	{
		StopListening();
		if(slider != null)
		{
			slider.onValueChanged.AddListener(OnValueChanged);
			registeredSlider = slider;
			
			OnValueChanged(slider.value);
		}
	}
	void StopListening()
	{
		// don't use the slider directly in the case it changed at runtime
		if(registeredSlider != null)
		{
			registeredSlider.onValueChanged.RemoveListener(OnValueChanged);
			registeredSlider = null;
		}
	}
	
	public void OnValueChanged(float value)
	{
		onValueChanged.Invoke(value);
	}
}
