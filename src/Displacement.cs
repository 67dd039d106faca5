using System;
using System.IO;

using UnityEngine;

/// <summary>
/// Struct representing a transform with a translation and a rotation
/// </summary>
public struct Displacement : ISerializable, IEquatable<Displacement>
{
	public Vector3 translation;
	public Quaternion rotation;

	public Displacement(Vector3 _translation, Quaternion _rotation)
	{
		translation = _translation;
		rotation = _rotation;
	}

	public static Displacement Identity
	{
		get
		{
			return new Displacement(Vector3.zero, Quaternion.identity);
		}
	}

	public bool IsIdentity
	{
		get
		{
			return translation == Vector3.zero && rotation == Quaternion.identity;
		}
	}

	/// <summary>
	/// Compute the transform matrix and return it
	/// </summary>
	/// <returns>T R where T is the Matrix for translation and R is the Matrix for rotation</returns>
	public Matrix4x4 TransformMatrix
	{
		get
		{
			return Matrix4x4.TRS(translation, rotation, Vector3.one);
		}
	}

	/// <summary>
	/// Rotates about rotationCenter rather than the origin: moves the center to the origin,
	/// rotates, then moves back and adds translation.
	/// </summary>
	public Matrix4x4 GetTransformMatrix(Vector3 rotationCenter)
	{
		var above = Matrix4x4.TRS(-rotationCenter, Quaternion.identity, Vector3.one);
		// Example: center (1,0,0), no translation, 90° about Y: the point (1,0,0) stays fixed
		// while (2,0,0) goes to (1,0,-1).
		var after = Matrix4x4.TRS(rotationCenter + translation, rotation, Vector3.one);

		return after * above;
	}

	/// <summary>
	/// Merge two transforms into one using an interpolation ratio
	/// </summary>
	/// <param name="t1">first transform</param>
	/// <param name="t2">second transform</param>
	/// <param name="ratio">interpolation ratio of t1 into t2, clamped using Mathf.clamp01 </param>
	public static Displacement Lerp(Displacement t1, Displacement t2, float ratio)
	{
		return new Displacement(Vector3.Lerp(t1.translation, t2.translation, ratio), Quaternion.Slerp(t1.rotation, t2.rotation, ratio));
	}

	/// <summary>
	/// Set the transform to its default (identity) state
	/// </summary>
	public void SetIdentity()
	{
		translation = Vector3.zero;
		rotation = Quaternion.identity;
	}

	/// <summary>
	/// Returns the translation needed to reach this displacement from the other one
	/// </summary>
	public Vector3 GetTranslationFrom(Displacement other)
	{
		return translation - other.translation;
	}

	/// <summary>
	/// Returns the rotation between this displacement and the other one
	/// </summary>
	public Quaternion GetRotationFrom(Displacement other)
	{
		return QuaternionUtility.GetRotationFrom(rotation, other.rotation);
	}

#region Comparison	
	public bool Equals(Displacement other)
	{
		// Uses Unity's == operators, which compare approximately, while GetHashCode is exact, so
		// nearly equal values can be equal yet hash differently.
		return translation == other.translation && rotation == other.rotation;
	}

	public override int GetHashCode()
	{
		return translation.GetHashCode() ^ rotation.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		return obj is Displacement && Equals((Displacement)obj);
	}

	public static bool operator == (Displacement d1, Displacement d2)
	{
		return d1.Equals(d2);
	}

	public static bool operator != (Displacement d1, Displacement d2)
	{
		return !d1.Equals(d2);
	}
#endregion

#region ISerializable
	/// <summary>
	/// Reads translation then rotation; must match the order WriteTo uses.
	/// </summary>
	public void ReadFrom(BinaryReader input)
	{
		translation = input.ReadVector3();
		rotation = input.ReadQuaternion();
	}

	public void WriteTo(BinaryWriter output)
	{
		IOUtility.Write(output, translation);
		IOUtility.Write(output, rotation);
	}
#endregion
}
