/*
 * Forwards each sprite a WebCamPictureTaker produces to this component's own onTakePicture event,
 * subscribing while enabled and on Target changes made while active.
 */
using Pulp;
using UnityEngine;

public class WebCamPictureTakerListener : MonoBehaviour
{
	#region Exposed fields

	// Target

	[Header("Target")]
	[SerializeField]
	private WebCamPictureTaker target = null;

	public WebCamPictureTaker Target
	{
		get { return target; }
		set
		{
			if (value == target) return;

			target = value;
			// A change made while disabled only takes effect on the next OnEnable.
			if (isActiveAndEnabled)
			{
				StartListening();
			}
		}
	}
	private WebCamPictureTaker registeredTarget = null;

	// Events

	[Header("Events")]
	public SpriteEvent onTakePicture = new SpriteEvent();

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
		StopListening();

		if (target != null)
		{
			target.onTakePicture.AddListener(OnTakePicture);
			registeredTarget = target;
		}
	}

	private void StopListening()
	{
		if (registeredTarget != null)
		{
			// Unsubscribes from the taker registered earlier, which may differ from the current
			// Target.
			registeredTarget.onTakePicture.RemoveListener(OnTakePicture);
			registeredTarget = null;
		}
	}

	public void OnTakePicture(Sprite picture)
	{
		onTakePicture.Invoke(picture);
	}
}
