/*
 * Defines generic three-component containers. vec3 is a struct and Vec3 is a class; each can be
 * indexed 0 to 2 for x, y and z, and implicit conversions copy all three fields between them.
 * Vec3iEvent is a serializable UnityEvent carrying a vec3i.
 */
using System;
using UnityEngine;

public struct vec3<T>
{
    public T x, y, z;

    public vec3( T _x, T _y, T _z )
    {
        x = _x;
        y = _y;
        z = _z;
    }

    public void Set( T _x, T _y, T _z )
    {
        x = _x;
        y = _y;
        z = _z;
    }

    /// <summary>
    /// An out-of-range index reads default(T), for example 0 for int or null for a class type, and
    /// writes to it are ignored without an exception.
    /// </summary>
    public T this[ int index ]
    {
        get
        {
            switch ( index )
            {
                case 0: return x;
                case 1: return y;
                case 2: return z;
                default: return default(T);
            }
        }
        set
        {
            switch ( index )
            {
                case 0: x = value; break;
                case 1: y = value; break;
                case 2: z = value; break;
            }
        }
    }
}

public class Vec3<T>
{
    public T x, y, z;

    public Vec3( T _x, T _y, T _z )
    {
        x = _x;
        y = _y;
        z = _z;
    }

    public void Set( T _x, T _y, T _z )
    {
        x = _x;
        y = _y;
        z = _z;
    }

    /// <summary>
    /// Converting copies all three fields, so a vec3 taken from a Vec3 does not follow later
    /// changes to it.
    /// </summary>
    public static implicit operator Vec3<T>( vec3<T> v ) { return new Vec3<T>(v.x, v.y, v.z); }
    public static implicit operator vec3<T>( Vec3<T> v ) { return new vec3<T>(v.x, v.y, v.z); }

    /// <summary>
    /// Same mapping as vec3: indexes 0 to 2 select x, y and z, any other index reads default(T),
    /// and writes to it are ignored.
    /// </summary>
    public T this[ int index ]
    {
        get
        {
            switch ( index )
            {
                case 0: return x;
                case 1: return y;
                case 2: return z;
                default: return default(T);
            }
        }
        set
        {
            switch ( index )
            {
                case 0: x = value; break;
                case 1: y = value; break;
                case 2: z = value; break;
            }
        }
    }
}

[Serializable]
public class Vec3iEvent : UnityEngine.Events.UnityEvent<vec3i> { }
