/*
 * Integer 3D vector with component-wise arithmetic, shifts, conversion to and from Vector3, and
 * binary reading and writing. Integer operations follow C# int rules: results wrap on overflow,
 * division truncates toward zero, and dividing by a zero int throws DivideByZeroException.
 * Multiplying or dividing by a float returns a Vector3, not a vec3i.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public struct vec3i : ISerializable
{
	public int x;

	public int y;

	public int z;

	public static vec3i zero
	{
		get
		{
			return new vec3i(0, 0, 0);
		}
	}

	public static vec3i one
	{
		get
		{
			return new vec3i(1, 1, 1);
		}
	}

	public int this[int index]
	{
		get
		{
			// Indexes 0, 1 and 2 map to x, y and z; any other index reads 0.
			return (index != 0) ? ((index != 1) ? ((index != 2) ? 0 : this.z) : this.y) : this.x;
		}
		set
		{
			// Other indexes are ignored on write.
			switch (index)
			{
			case 0:
				this.x = value;
				break;
			case 1:
				this.y = value;
				break;
			case 2:
				this.z = value;
				break;
			}
		}
	}

	public float SqrMagnitude
	{
		get
		{
			// Squares are taken in float so large components do not overflow int: 50000 squared
			// gives 2.5e9, above int.MaxValue.
			float num = (float)this.x;
			float num2 = (float)this.y;
			float num3 = (float)this.z;
			return num * num + num2 * num2 + num3 * num3;
		}
	}

	public vec3i(int xyz)
	{
		this.x = xyz;
		this.y = xyz;
		this.z = xyz;
	}

	public vec3i(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public override bool Equals(object obj)
	{
		// Non-vec3i objects, including null, compare unequal.
		return obj is vec3i && this == (vec3i)obj;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public static vec3i operator +(vec3i v1, vec3i v2)
	{
		return new vec3i(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
	}

	public static vec3i operator -(vec3i v)
	{
		return new vec3i(-v.x, -v.y, -v.z);
	}

	public static vec3i operator -(vec3i v1, vec3i v2)
	{
		return new vec3i(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
	}

	public static vec3i operator *(vec3i v1, vec3i v2)
	{
		return new vec3i(v1.x * v2.x, v1.y * v2.y, v1.z * v2.z);
	}

	public static vec3i operator *(vec3i v, int i)
	{
		return new vec3i(v.x * i, v.y * i, v.z * i);
	}

	public static vec3i operator *(int i, vec3i v)
	{
		return new vec3i(v.x * i, v.y * i, v.z * i);
	}

	public static vec3i operator /(vec3i v, int i)
	{
		return new vec3i(v.x / i, v.y / i, v.z / i);
	}

	public static vec3i operator <<(vec3i v, int i)
	{
		return new vec3i(v.x << i, v.y << i, v.z << i);
	}

	public static vec3i operator >>(vec3i v, int i)
	{
		// Arithmetic shift rounds toward negative infinity, unlike division: (-3)>>1 is -2 while
		// (-3)/2 is -1.
		return new vec3i(v.x >> i, v.y >> i, v.z >> i);
	}

	public static float SqrDistance(vec3i v1, vec3i v2)
	{
		float num = (float)(v1.x - v2.x);
		float num2 = (float)(v1.y - v2.y);
		float num3 = (float)(v1.z - v2.z);
		return num * num + num2 * num2 + num3 * num3;
	}

	public static vec3i Abs(vec3i v)
	{
		return new vec3i(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
	}

	public static vec3i Sign(vec3i v)
	{
		return new vec3i(MathUtils.Sign(v.x), MathUtils.Sign(v.y), MathUtils.Sign(v.z));
	}

	public static vec3i Cross(vec3i v1, vec3i v2)
	{
		// Standard cross product: (1,0,0) crossed with (0,1,0) gives (0,0,1).
		return new vec3i(v1.y * v2.z - v2.y * v1.z, v1.z * v2.x - v2.z * v1.x, v1.x * v2.y - v2.x * v1.y);
	}

	public static bool operator ==(vec3i v1, vec3i v2)
	{
		return v1.x == v2.x && v1.y == v2.y && v1.z == v2.z;
	}

	public static bool operator !=(vec3i v1, vec3i v2)
	{
		return v1.x != v2.x || v1.y != v2.y || v1.z != v2.z;
	}

	public static Vector3 operator *(vec3i v, float f)
	{
		return new Vector3((float)v.x * f, (float)v.y * f, (float)v.z * f);
	}

	public static Vector3 operator *(float f, vec3i v)
	{
		return new Vector3((float)v.x * f, (float)v.y * f, (float)v.z * f);
	}

	public static Vector3 operator /(vec3i v, float f)
	{
		// Multiplies by the reciprocal, so dividing by 0f yields infinite or NaN components
		// instead of throwing.
		return v * (1f / f);
	}

	public static implicit operator Vector3(vec3i v)
	{
		return new Vector3((float)v.x, (float)v.y, (float)v.z);
	}

	public static explicit operator vec3i(Vector3 v)
	{
		// Mathf.RoundToInt rounds halves to the nearest even number: 2.5 becomes 2 and 3.5 becomes
		// 4.
		return new vec3i(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
	}

	public void WriteTo(BinaryWriter output)
	{
		// Writes 12 bytes, x then y then z; ReadFrom must read in the same order.
		output.Write(this.x);
		output.Write(this.y);
		output.Write(this.z);
	}

	public void ReadFrom(BinaryReader input)
	{
		this.x = input.ReadInt32();
		this.y = input.ReadInt32();
		this.z = input.ReadInt32();
	}
}
