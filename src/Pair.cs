/*
 * Defines three two-value containers. pair and Pair hold an ordered first and second value, as a
 * struct and as a class, with implicit conversions that copy both fields. SymmetricPair treats its
 * two values as unordered, so (a, b) and (b, a) compare equal and give the same hash.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public struct pair<T1, T2>
{
    public T1 first;
    public T2 second;

    public pair( T1 _first, T2 _second )
    {
        first = _first;
        second = _second;
    }

    public void Set( T1 _first, T2 _second )
    {
        first = _first;
        second = _second;
    }
}

public class Pair<T1, T2>
{
    public T1 first;
    public T2 second;

    public Pair( T1 _first, T2 _second )
    {
        first = _first;
        second = _second;
    }

    public void Set( T1 _first, T2 _second )
    {
        first = _first;
        second = _second;
    }

    /// <summary>
    /// Converting copies both fields, so the new object does not follow later changes to the one it
    /// came from.
    /// </summary>
    public static implicit operator Pair<T1, T2>( pair<T1, T2> p ) { return new Pair<T1, T2>(p.first, p.second); }
    public static implicit operator pair<T1, T2>( Pair<T1, T2> p ) { return new pair<T1, T2>(p.first, p.second); }
}

public struct SymmetricPair<T>
{
    public T first;
    public T second;

    public SymmetricPair( T first, T second )
    {
        this.first = first;
        this.second = second;
    }

    /// <summary>
    /// Adding the two hashes makes the result independent of order, which keeps it consistent with
    /// Equals; int addition here wraps on overflow and does not throw.
    /// </summary>
    public override int GetHashCode()
    {
        return first.GetHashCode() + second.GetHashCode();
    }

    /// <summary>
    /// A pair matches in either order: (1, 2) equals both (1, 2) and (2, 1) but not (1, 1), and any
    /// object that is not a SymmetricPair&lt;T&gt; is never equal.
    /// </summary>
    public override bool Equals( object obj )
    {
        if ( obj is SymmetricPair<T> )
        {
            SymmetricPair<T> otherPair = (SymmetricPair<T>)obj;
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;

            if ( comparer.Equals(otherPair.first, this.first) && comparer.Equals(otherPair.second, this.second) )
            {
                return true;
            }
            else if ( comparer.Equals(otherPair.first, this.second) && comparer.Equals(otherPair.second, this.first) )
            {
                return true;
            }
        }

        return false;
    }
}
