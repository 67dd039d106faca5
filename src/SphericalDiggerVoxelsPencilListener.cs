/*
 * Relays a digger pencil's six settings events through its own events. It subscribes on enable,
 * unsubscribes on disable, and resubscribes when Pencil is reassigned while active, and each
 * subscription first replays the pencil's current values.
 */
using UnityEngine;

public class SphericalDiggerVoxelsPencilListener : MonoBehaviour
{
	[Header("Target")]

	[SerializeField]
	private SphericalDiggerVoxelsPencil pencil;

	/// <summary>
	/// Holds the pencil that was subscribed, so StopListening detaches from it even after pencil
	/// has been replaced.
	/// </summary>
	private SphericalDiggerVoxelsPencil registeredPencil;

	[Header("Events")]

	public FloatEvent onRangeChanged = new FloatEvent();
	public FloatEvent onRadiusChanged = new FloatEvent();
	public BoolEvent onRadiusInVoxelsChanged = new BoolEvent();
	public FloatEvent onDepthChanged = new FloatEvent();
	public FloatEvent onDigSpeedChanged = new FloatEvent();
	public BoolEvent onMemorizeSurfaceChanged = new BoolEvent();

	public SphericalDiggerVoxelsPencil Pencil
	{
		get => pencil;
		set
		{
			// Setting the same pencil does nothing; while disabled the value is only stored until
			// OnEnable.
			if (value == pencil) return;

			pencil = value;

			if (isActiveAndEnabled)
			{
				StartListening();
			}
		}
	}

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

	private void StartListening()
	{
		// Removing first keeps exactly one set of listeners, on one pencil, at a time.
		StopListening();
		
		if (pencil != null)
		{
			pencil.onRangeChanged.AddListener(OnRangeChanged);
			pencil.onRadiusChanged.AddListener(OnRadiusChanged);
			pencil.onRadiusInVoxelsChanged.AddListener(OnRadiusInVoxelsChanged);
			pencil.onDepthChanged.AddListener(OnDepthChanged);
			pencil.onDigSpeedChanged.AddListener(OnDigSpeedChanged);
			pencil.onMemorizeSurfaceChanged.AddListener(OnMemorizeSurfaceChanged);
			registeredPencil = pencil;

			// Pushes current values immediately so bound listeners match the pencil before any
			// change occurs; a null pencil pushes nothing.
			OnRangeChanged(pencil.Range);
			OnRadiusChanged(pencil.Radius);
			OnRadiusInVoxelsChanged(pencil.RadiusInVoxels);
			OnDepthChanged(pencil.Depth);
			OnDigSpeedChanged(pencil.DigSpeed);
			OnMemorizeSurfaceChanged(pencil.MemorizeSurface);
		}
	}

	private void StopListening()
	{
		if (registeredPencil != null)
		{
			registeredPencil.onRangeChanged.RemoveListener(OnRangeChanged);
			registeredPencil.onRadiusChanged.RemoveListener(OnRadiusChanged);
			registeredPencil.onRadiusInVoxelsChanged.RemoveListener(OnRadiusInVoxelsChanged);
			registeredPencil.onDepthChanged.RemoveListener(OnDepthChanged);
			registeredPencil.onDigSpeedChanged.RemoveListener(OnDigSpeedChanged);
			registeredPencil.onMemorizeSurfaceChanged.RemoveListener(OnMemorizeSurfaceChanged);
			registeredPencil = null;
		}
	}

	/// <summary>
	/// Handlers forward their argument unchanged to the matching event.
	/// </summary>
	public void OnRangeChanged(float range)
	{
		onRangeChanged.Invoke(range);
	}

	public void OnRadiusChanged(float radius)
	{
		onRadiusChanged.Invoke(radius);
	}

	public void OnRadiusInVoxelsChanged(bool radiusInVoxels)
	{
		onRadiusInVoxelsChanged.Invoke(radiusInVoxels);
	}

	public void OnDepthChanged(float depth)
	{
		onDepthChanged.Invoke(depth);
	}

	public void OnDigSpeedChanged(float digSpeed)
	{
		onDigSpeedChanged.Invoke(digSpeed);
	}

	public void OnMemorizeSurfaceChanged(bool memorizeSurface)
	{
		onMemorizeSurfaceChanged.Invoke(memorizeSurface);
	}
}
