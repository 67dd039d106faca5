using UnityEngine;

public static class PlaneUtility
{
	/// <summary>
	/// Below this, the three normals are taken as lying in one plane: the planes then meet in a
	/// line or not at all.
	/// </summary>
	const float MinDeterminant = 1e-6F;

	/// <summary>
	/// Finds the single point that the three planes share.
	/// </summary>
	/// <returns>False, with a zero result, when there is no such single point.</returns>
	public static bool TryGetIntersectionOf(Plane p, Plane q, Plane r, out Vector3 result)
	{
		Vector3 qr = Vector3.Cross(q.normal, r.normal);
		float determinant = Vector3.Dot(p.normal, qr);

		if(Mathf.Abs(determinant) < MinDeterminant)
		{
			result = Vector3.zero;
			return false;
		}

		// Each plane holds the points x with dot(normal, x) = -distance.
		Vector3 rp = Vector3.Cross(r.normal, p.normal);
		Vector3 pq = Vector3.Cross(p.normal, q.normal);
		result = -(p.distance * qr + q.distance * rp + r.distance * pq) / determinant;
		return true;
	}
}
