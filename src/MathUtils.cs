/*
 * Provides angle helpers that wrap radians or degrees into fixed ranges, plus rotation of 2D
 * vectors and signed angles between them.
 */
using System;
using UnityEngine;

public static class MathUtils
{
	public const float PI = 3.1415926535897931F;
	public const float TWO_PI = 2F * PI;
	public const float HALF_PI = 0.5F * PI;
	public const float THREE_HALF_PI = 1.5f * PI;

	public static int Sign(int i)
	{
		return i != 0 ? i > 0 ? 1 : -1 : 0;
	}

	public static float FromZeroToTwoPi(float angle)
	{
		// % keeps the sign of angle, so a negative remainder is shifted up one turn below; e.g. -1
		// becomes about 5.283.
		float m = angle % TWO_PI;

		// A near-zero remainder means a whole number of turns: angles above PI give TWO_PI and
		// others give 0, e.g. 4π gives TWO_PI.
		if(Mathf.Abs(m) <= 2 * Mathf.Epsilon)
		{
			return angle > PI ? TWO_PI : 0;
		}

		return m < 0 ? m + TWO_PI : m;
	}

	public static float FromMinusPiToPi(float angle)
	{
		// After %, values in (π, 2π) or (-2π, -π) move one turn toward zero; e.g. 3π/2 becomes
		// -π/2.
		angle %= TWO_PI;

		if(angle > PI)
		{
			return angle - TWO_PI;
		}
		else if(angle < -PI)
		{
			return angle + TWO_PI;
		}

		return angle;
	}

	public static float FromZeroTo360(float angle)
	{
		angle %= 360;
		return angle < 0 ? angle + 360 : angle;
	}

	public static float FromMinus180To180(float angle)
	{
		// Same wrapping in degrees: 270 becomes -90 and -270 becomes 90.
		angle %= 360;

		if(angle > 180)
		{
			return angle - 360;
		}
		else if(angle < -180)
		{
			return angle + 360;
		}

		return angle;
	}
	
#region Rotation

	public static Vector2 RotatedOfRadians(this Vector2 v, float angle)
	{
		var cos = Mathf.Cos(angle);
		var sin = Mathf.Sin(angle);
		return new Vector2(cos * v.x - sin * v.y, sin * v.x + cos * v.y);
	}

	public static Vector2 RotatedOfDegrees(this Vector2 v, float angle)
	{
		return v.RotatedOfRadians(angle * Mathf.Deg2Rad);
	}

	public static Vector2 RotatedOfRadiansAround(this Vector2 v, Vector2 rotationCenter, float angle)
	{
		v -= rotationCenter;
		v = v.RotatedOfRadians(angle);
		return v + rotationCenter;
	}

	public static Vector2 RotatedOfDegreesAround(this Vector2 v, Vector2 rotationCenter, float angle)
	{
		return v.RotatedOfRadiansAround(rotationCenter, angle * Mathf.Deg2Rad);
	}

	public static float SignedAngleDeg (Vector2 from, Vector2 to)
	{
		return SignedAngleRad (from, to) * Mathf.Rad2Deg;
	}

	public static float SignedAngleRad (Vector2 from, Vector2 to)
	{
		from.Normalize ();

		// l is from turned a quarter counterclockwise, so det is positive when to lies
		// counterclockwise of from; e.g. from (1,0) and to (0,1) give π/2.
		var l = new Vector2 (-from.y, from.x);

		float dot = Vector2.Dot (from, to);
		float det = Vector2.Dot(l, to);
		float res = Mathf.Atan2 (det, dot);

		return res; 
	}
#endregion
}
