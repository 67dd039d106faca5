/*
 * Defines small two-component vector types. vec2 and Vec2 hold any T, as a struct and as a class,
 * with implicit conversions that copy both fields. vec2i is an integer vector with indexing,
 * component-wise arithmetic, shifts, scaling by a float into Vector2, rounding conversion from
 * Vector2, and binary reading and writing of its two ints. Vec2iEvent is a serializable UnityEvent
 * that carries a vec2i.
 */
using System;
using UnityEngine;

public struct vec2<T>
{
    public T x, y;

    public vec2( T _x, T _y )
    {
        x = _x;
        y = _y;
    }

    public void Set( T _x, T _y )
    {
        x = _x;
        y = _y;
    }
}

public class Vec2<T>
{
    public T x, y;

    public Vec2( T _x, T _y )
    {
        x = _x;
        y = _y;
    }

    public void Set( T _x, T _y )
    {
        x = _x;
        y = _y;
    }

    /// <summary>
    /// Converting copies both fields, so the result does not follow later changes to the source
    /// object.
    /// </summary>
    public static implicit operator Vec2<T>( vec2<T> v ) { return new Vec2<T>(v.x, v.y); }
    public static implicit operator vec2<T>( Vec2<T> v ) { return new vec2<T>(v.x, v.y); }
}

[Serializable]
public class Vec2iEvent : UnityEngine.Events.UnityEvent<vec2i> { }

[System.Serializable]
public struct vec2i : ISerializable
{
    public int x, y;

    public vec2i( int xy )
    {
        x = xy;
        y = xy;
    }

    public vec2i( int x, int y )
    {
        this.x = x;
        this.y = y;
    }

    public static vec2i zero { get { return new vec2i(0, 0); } }
    public static vec2i one { get { return new vec2i(1, 1); } }

    /// <summary>
    /// Index 0 maps to x and 1 to y; any other index reads 0, writes to it are ignored, and no
    /// exception is thrown.
    /// </summary>
    public int this[ int index ]
    {
        get
        {
            switch ( index )
            {
                case 0: return x;
                case 1: return y;
                default: return 0;
            }
        }
        set
        {
            switch ( index )
            {
                case 0: x = value; break;
                case 1: y = value; break;
            }
        }
    }

    //(x * x) + (y * y)
    public float SqrMagnitude
    {
        get
        {
            // Converting to float before squaring avoids int overflow: 50000 squared exceeds
            // int.MaxValue but fits a float, though large results lose exact precision.
            float xx = x;
            float yy = y;

            return (xx * xx) + (yy * yy);
        }
    }

    public override bool Equals( object obj )
    {
        // Equality is exact per component through ==, and a boxed value of any other type is never
        // equal.
        return obj is vec2i && this == (vec2i)obj;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static vec2i operator +( vec2i v1, vec2i v2 ) { return new vec2i(v1.x + v2.x, v1.y + v2.y); }
    public static vec2i operator -( vec2i v ) { return new vec2i(-v.x, -v.y); }
    public static vec2i operator -( vec2i v1, vec2i v2 ) { return new vec2i(v1.x - v2.x, v1.y - v2.y); }

    /// <summary>
    /// Multiplication is per component, so (2, 3) * (4, 5) gives (8, 15).
    /// </summary>
    public static vec2i operator *( vec2i v1, vec2i v2 ) { return new vec2i(v1.x * v2.x, v1.y * v2.y); }
    public static vec2i operator *( vec2i v, int i ) { return new vec2i(v.x * i, v.y * i); }
    public static vec2i operator *( int i, vec2i v ) { return new vec2i(v.x * i, v.y * i); }
    /// <summary>
    /// Integer division truncates toward zero per component, so (7, -7) / 2 gives (3, -3), and i =
    /// 0 throws DivideByZeroException.
    /// </summary>
    public static vec2i operator /( vec2i v, int i ) { return new vec2i(v.x / i, v.y / i); }

    public static vec2i operator <<( vec2i v, int i ) { return new vec2i(v.x << i, v.y << i); }
    /// <summary>
    /// On int, &gt;&gt; keeps the sign and rounds down, so (-7, 5) &gt;&gt; 1 gives (-4, 2).
    /// </summary>
    public static vec2i operator >>( vec2i v, int i ) { return new vec2i(v.x >> i, v.y >> i); }

    public static float SqrDistance( vec2i v1, vec2i v2 )
    {
        return (v1 - v2).SqrMagnitude;
    }

    public static bool operator ==( vec2i v1, vec2i v2 ) { return (v1.x == v2.x) && (v1.y == v2.y); }
    public static bool operator !=( vec2i v1, vec2i v2 ) { return (v1.x != v2.x) || (v1.y != v2.y); }

    public static Vector2 operator *( vec2i v, float f ) { return new Vector2(v.x * f, v.y * f); }
    public static Vector2 operator *( float f, vec2i v ) { return new Vector2(v.x * f, v.y * f); }
    /// <summary>
    /// This multiplies by the reciprocal, so (3, 4) / 2f gives (1.5, 2); f = 0 yields infinities
    /// rather than an exception.
    /// </summary>
    public static Vector2 operator /( vec2i v, float f ) { return v * (1.0f / f); }

    public static explicit operator Vector2( vec2i v ) { return new Vector2((float)v.x, (float)v.y); }
    /// <summary>
    /// Each component goes through Mathf.RoundToInt, which rounds halves to the nearest even
    /// number, so (2.5, 3.5) becomes (2, 4).
    /// </summary>
    public static explicit operator vec2i( Vector2 v ) { return new vec2i(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)); }

    /// <summary>
    /// x is written before y, each as a 4-byte int, and ReadFrom reads them back in the same order,
    /// so the two methods must stay in step.
    /// </summary>
    public void WriteTo( System.IO.BinaryWriter output )
    {
        output.Write(x);
        output.Write(y);
    }

    public void ReadFrom( System.IO.BinaryReader input )
    {
        x = input.ReadInt32();
        y = input.ReadInt32();
    }
}
