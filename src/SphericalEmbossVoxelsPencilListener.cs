/*
 * Relays a pencil's six setting events through its own events, so UI can bind to this object
 * rather than to one particular pencil. Enabling subscribes to the current pencil and immediately
 * replays its values, disabling unsubscribes, and assigning a different pencil while active moves
 * the subscription.
 */
using UnityEngine;

public class SphericalEmbossVoxelsPencilListener : MonoBehaviour {

	[Header("Target")]
	[SerializeField] private SphericalEmbossVoxelsPencil pencil;
	/// <summary>
	/// The pencil actually subscribed to, kept apart from pencil so unsubscribing reaches the right
	/// object after the field changes through the inspector or the setter.
	/// </summary>
	private SphericalEmbossVoxelsPencil registeredPencil;

	[Header("Events")]
	public FloatEvent onRangeChanged = new FloatEvent();
	public FloatEvent onRadiusChanged = new FloatEvent();
	public BoolEvent onRadiusInVoxelsChanged = new BoolEvent();
	public FloatEvent onDepthChanged = new FloatEvent();
	public FloatEvent onEmbossSpeedChanged = new FloatEvent();
	public BoolEvent onMemorizeSurfaceChanged = new BoolEvent();

	public SphericalEmbossVoxelsPencil Pencil {
		get {
			return pencil;
		}
		set {
			if (value == pencil) {
				return;
			}
			pencil = value;
			// While inactive, wiring waits for OnEnable.
			if (isActiveAndEnabled) {
				StartListening();
			}
		}
	}

	private void OnValidate() {
	}

	private void OnEnable() {
		StartListening();
	}

	private void OnDisable() {
		StopListening();
	}

	private void StartListening() {
		// Drops any earlier subscription first, so repeated calls never attach listeners twice.
		StopListening();
		if (pencil != null) {
			pencil.onRangeChanged.AddListener(OnRangeChanged);
			pencil.onRadiusChanged.AddListener(OnRadiusChanged);
			pencil.onRadiusInVoxelsChanged.AddListener(OnRadiusInVoxelsChanged);
			pencil.onDepthChanged.AddListener(OnDepthChanged);
			pencil.onEmbossSpeedChanged.AddListener(OnEmbossSpeedChanged);
			pencil.onMemorizeSurfaceChanged.AddListener(OnMemorizeSurfaceChanged);
			registeredPencil = pencil;
			// Replays the current values so listeners start in sync without waiting for a change.
			OnRangeChanged(pencil.Range);
			OnRadiusChanged(pencil.Radius);
			OnRadiusInVoxelsChanged(pencil.RadiusInVoxels);
			OnDepthChanged(pencil.Depth);
			OnEmbossSpeedChanged(pencil.EmbossSpeed);
			OnMemorizeSurfaceChanged(pencil.MemorizeSurface);
		}
	}

	private void StopListening() {
		if (registeredPencil != null) {
			registeredPencil.onRangeChanged.RemoveListener(OnRangeChanged);
			registeredPencil.onRadiusChanged.RemoveListener(OnRadiusChanged);
			registeredPencil.onRadiusInVoxelsChanged.RemoveListener(OnRadiusInVoxelsChanged);
			registeredPencil.onDepthChanged.RemoveListener(OnDepthChanged);
			registeredPencil.onEmbossSpeedChanged.RemoveListener(OnEmbossSpeedChanged);
			registeredPencil.onMemorizeSurfaceChanged.RemoveListener(OnMemorizeSurfaceChanged);
			registeredPencil = null;
		}
	}

	public void OnRangeChanged(float range) {
		onRangeChanged.Invoke(range);
	}

	public void OnRadiusChanged(float radius) {
		onRadiusChanged.Invoke(radius);
	}

	public void OnRadiusInVoxelsChanged(bool radiusInVoxels) {
		onRadiusInVoxelsChanged.Invoke(radiusInVoxels);
	}

	public void OnDepthChanged(float depth) {
		onDepthChanged.Invoke(depth);
	}

	public void OnEmbossSpeedChanged(float embossSpeed) {
		onEmbossSpeedChanged.Invoke(embossSpeed);
	}

	public void OnMemorizeSurfaceChanged(bool memorizeSurface) {
		onMemorizeSurfaceChanged.Invoke(memorizeSurface);
	}

}
