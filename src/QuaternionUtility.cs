using UnityEngine;

public static class QuaternionUtility
{
	/// <summary>
	/// Returns the rotation that, applied after from, gives to.
	/// </summary>
	public static Quaternion GetRotationFrom(Quaternion to, Quaternion from)
	{
		return to * Quaternion.Inverse(from);
	}
}
