using UnityEngine;
using UnityEngine.SceneManagement;

public static class TransformUtils
{
	public static Vector3 TransformPoint(this Matrix4x4 matrix, Vector3 point)
	{
		// Divides by w for a perspective divide, so projection matrices work; w of 0 gives
		// infinities.
		var homogeneousPoint = matrix * new Vector4(point.x, point.y, point.z, 1);
		float invTransformedW = 1 / (homogeneousPoint.w);
		return new Vector3(invTransformedW * homogeneousPoint.x, invTransformedW * homogeneousPoint.y, invTransformedW * homogeneousPoint.z);
	}

	public static Vector3 TransformDirectionRespectScale(this Transform transform, Vector3 direction)
	{
		// Uses TransformVector so non-uniform scale changes the direction, and the result is
		// normalized back to unit length.
		return transform.TransformVector(direction).normalized;
	}
	public static Vector3 InverseTransformDirectionRespectScale(this Transform transform, Vector3 direction)
	{
		return transform.InverseTransformVector(direction).normalized;
	}
	public static Ray TransformRay(this Transform transform, Ray ray)
	{
		return new Ray(transform.TransformPoint(ray.origin), TransformDirectionRespectScale(transform, ray.direction));
	}
	public static Ray InverseTransformRay(this Transform transform, Ray ray)
	{
		return new Ray(transform.InverseTransformPoint(ray.origin), InverseTransformDirectionRespectScale(transform, ray.direction));
	}


	/// <summary>
	/// Copies source transform values to target. Be aware that it uses the source parent if not null.
	/// </summary>
	/// <param name="source"></param>
	/// <param name="target"></param>
	public static void CopyTransform(Transform source, Transform target)
	{
		// Keep the parenting
		var parent = source.parent;

		// The local values are copied before reparenting and SetParent keeps them, so the target
		// takes the same place relative to the source's parent.
		target.localPosition = source.localPosition;
		target.localRotation = source.localRotation;
		target.localScale = source.localScale;

		if (parent != null)
		{
			target.SetParent(parent, false);
		}
		// Without a parent, move the target to the root of the source's scene
		else
		{
			target.SetParent(null, false);
			// A root object can only be moved between scenes when it has no parent, so it is
			// unparented first.
			SceneManager.MoveGameObjectToScene(target.gameObject, source.gameObject.scene);
		}

		target.SetSiblingIndex(source.GetSiblingIndex());
	}
}
