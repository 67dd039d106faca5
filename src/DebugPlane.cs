/*
 * Builds a world-space plane through this object's position, using localNormal mapped by
 * TransformDirectionRespectScale as its normal.
 */
using UnityEngine;

public class DebugPlane : MonoBehaviour
{
	public Vector3 localNormal = Vector3.up;

	public Plane GetPlane()
	{
		return new Plane(transform.TransformDirectionRespectScale(localNormal), transform.position);
	}
}
