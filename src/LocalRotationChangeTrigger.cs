/*
 * Polls its transform's local rotation every frame and raises onLocalRotationChange with the new
 * value whenever it differs from the last one seen.
 */
using UnityEngine;

public class LocalRotationChangeTrigger : MonoBehaviour
{
	private Transform t;
	
	public QuaternionEvent onLocalRotationChange = new QuaternionEvent();
	
	/// <summary>
	/// The all-zero quaternion is not a valid rotation, so the first Update fires.
	/// </summary>
	private Quaternion lastValue = new Quaternion();
	
	private void Awake()
	{
		t = transform;
	}
	private void Update()
	{
		Quaternion newVal = t.localRotation;
		// Unity's quaternion comparison is approximate, so very small changes do not fire.
		if(newVal != lastValue)
		{
			lastValue = newVal;
			onLocalRotationChange.Invoke(newVal);
		}
	}
}
