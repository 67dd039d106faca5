/*
 * Relays a WebCamController's device and texture change events to this component's own events
 * while enabled. registeredTarget remembers which controller holds the subscription, so changing
 * Target or disabling removes the listeners from that controller. Nothing is passed on at
 * registration; only later changes are forwarded.
 */
using Pulp;
using UnityEngine;

public class WebCamControllerListener : MonoBehaviour
{
	#region Exposed fields

	// Target

	[Header("Target")]
	[SerializeField]
	private WebCamController target = null;

	public WebCamController Target
	{
		get { return target; }
		set
		{
			if (value == target) return;

			target = value;
			if (isActiveAndEnabled)
			{
				StartListening();
			}
		}
	}
	private WebCamController registeredTarget = null;

	// Events

	[Header("Events")]
	public NullableWebCamDeviceEvent onDeviceChange = new NullableWebCamDeviceEvent();
	public WebCamTextureEvent onWebCamTextureChange = new WebCamTextureEvent();

	#endregion


	#region Unity Methods

	private void OnValidate()
	{

	}

	private void OnEnable()
	{
		StartListening();
	}

	private void OnDisable()
	{
		StopListening();
	}

	#endregion

	private void StartListening()
	{
		// Unsubscribing first means re-registering the same controller never adds the handlers
		// twice.
		StopListening();

		if (target != null)
		{
			target.onDeviceChange.AddListener(OnDeviceChange);
			target.onWebCamTextureChange.AddListener(OnWebCamTextureChange);
			registeredTarget = target;
		}
	}

	private void StopListening()
	{
		if (registeredTarget != null)
		{
			registeredTarget.onDeviceChange.RemoveListener(OnDeviceChange);
			registeredTarget.onWebCamTextureChange.RemoveListener(OnWebCamTextureChange);
			registeredTarget = null;
		}
	}

	public void OnDeviceChange(WebCamDevice? device)
	{
		onDeviceChange.Invoke(device);
	}

	public void OnWebCamTextureChange(WebCamTexture texture)
	{
		onWebCamTextureChange.Invoke(texture);
	}
}
