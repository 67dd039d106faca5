/*
 * Relays a blur pencil's nine settings events through its own events, so other objects can bind to
 * this listener while the pencil it watches can change. Subscriptions follow the component's
 * enabled state: OnEnable subscribes, OnDisable unsubscribes, and assigning Pencil while active
 * resubscribes. Each subscription pushes the pencil's current values out at once.
 */
using UnityEngine;

public class SphericalBlurVoxelsPencilListener : MonoBehaviour
{
	[Header("Target")]

	[SerializeField]
	private SphericalBlurVoxelsPencil pencil;

	/// <summary>
	/// The pencil actually subscribed to; unsubscribing uses this rather than pencil, so the old
	/// pencil is released after pencil is reassigned.
	/// </summary>
	private SphericalBlurVoxelsPencil registeredPencil;

	[Header("Events")]

	public FloatEvent onRangeChanged = new FloatEvent();
	public FloatEvent onRadiusChanged = new FloatEvent();
	public BoolEvent onRadiusInVoxelsChanged = new BoolEvent();
	public FloatEvent onBlurRadiusChanged = new FloatEvent();
	public BoolEvent onBlurRadiusInVoxelsChanged = new BoolEvent();
	public FloatEvent onStrengthChanged = new FloatEvent();
	public BoolEvent onAllowFillingChanged = new BoolEvent();
	public BoolEvent onAllowEmptyingChanged = new BoolEvent();
	public BoolEvent onMemorizeSurfaceChanged = new BoolEvent();

	public SphericalBlurVoxelsPencil Pencil
	{
		get => pencil;
		set
		{
			// Reassigning the same pencil does nothing; while inactive or disabled the new value
			// is only stored, and OnEnable subscribes later.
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
		// Clears any earlier subscription first, so a second call or a pencil swap leaves neither
		// duplicate nor stale listeners.
		StopListening();
		
		// With a null pencil nothing is subscribed and no values are pushed, leaving
		// registeredPencil null.
		if (pencil != null)
		{
			pencil.onRangeChanged.AddListener(OnRangeChanged);
			pencil.onRadiusChanged.AddListener(OnRadiusChanged);
			pencil.onRadiusInVoxelsChanged.AddListener(OnRadiusInVoxelsChanged);
			pencil.onBlurRadiusChanged.AddListener(OnBlurRadiusChanged);
			pencil.onBlurRadiusInVoxelsChanged.AddListener(OnBlurRadiusInVoxelsChanged);
			pencil.onStrengthChanged.AddListener(OnStrengthChanged);
			pencil.onAllowFillingChanged.AddListener(OnAllowFillingChanged);
			pencil.onAllowEmptyingChanged.AddListener(OnAllowEmptyingChanged);
			pencil.onMemorizeSurfaceChanged.AddListener(OnMemorizeSurfaceChanged);
			registeredPencil = pencil;

			// Replays every current value through the handlers so bound listeners start in sync
			// without waiting for a change event.
			OnRangeChanged(pencil.Range);
			OnRadiusChanged(pencil.Radius);
			OnRadiusInVoxelsChanged(pencil.RadiusInVoxels);
			OnBlurRadiusChanged(pencil.BlurRadius);
			OnBlurRadiusInVoxelsChanged(pencil.BlurRadiusInVoxels);
			OnStrengthChanged(pencil.Strength);
			OnAllowFillingChanged(pencil.AllowFilling);
			OnAllowEmptyingChanged(pencil.AllowEmptying);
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
			registeredPencil.onBlurRadiusChanged.RemoveListener(OnBlurRadiusChanged);
			registeredPencil.onBlurRadiusInVoxelsChanged.RemoveListener(OnBlurRadiusInVoxelsChanged);
			registeredPencil.onStrengthChanged.RemoveListener(OnStrengthChanged);
			registeredPencil.onAllowFillingChanged.RemoveListener(OnAllowFillingChanged);
			registeredPencil.onAllowEmptyingChanged.RemoveListener(OnAllowEmptyingChanged);
			registeredPencil.onMemorizeSurfaceChanged.RemoveListener(OnMemorizeSurfaceChanged);
			registeredPencil = null;
		}
	}

	/// <summary>
	/// Each handler forwards its argument unchanged to the event of the same setting.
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

	public void OnBlurRadiusChanged(float blurRadius)
	{
		onBlurRadiusChanged.Invoke(blurRadius);
	}

	public void OnBlurRadiusInVoxelsChanged(bool blurRadiusInVoxels)
	{
		onBlurRadiusInVoxelsChanged.Invoke(blurRadiusInVoxels);
	}

	public void OnStrengthChanged(float strength)
	{
		onStrengthChanged.Invoke(strength);
	}

	public void OnAllowFillingChanged(bool allowFilling)
	{
		onAllowFillingChanged.Invoke(allowFilling);
	}

	public void OnAllowEmptyingChanged(bool allowEmptying)
	{
		onAllowEmptyingChanged.Invoke(allowEmptying);
	}

	public void OnMemorizeSurfaceChanged(bool memorizeSurface)
	{
		onMemorizeSurfaceChanged.Invoke(memorizeSurface);
	}
}
