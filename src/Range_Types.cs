/*
 * Binds the generic ranges to concrete value types: FloatRange orders floats and measures their
 * absolute difference, ParabolRange orders 2D points by x alone, and the composed types pair or
 * triple them per axis. Each serializable type writes its parts in a fixed order that its ReadFrom
 * reads back in the same order, so both sides must change together.
 */
using UnityEngine;

using System;
using System.IO;

[Serializable]
public class FloatRange : Range<float>, ISerializable {
    public FloatRange(){}
    public FloatRange(float v1, float v2) : base(v1,v2) {}

    public override int Compare(float v1, float v2) {
        return v1.CompareTo(v2);
    }
    public override float Distance(float v1, float v2) {
        return Mathf.Abs(v2 - v1);
    }

    public void ReadFrom(BinaryReader input) {
        // Reads straight into the fields without SetMinMax, so min and max come back exactly as
        // written.
        min = input.ReadSingle();
        max = input.ReadSingle();
    }
    public void WriteTo(BinaryWriter output) {
        output.Write(min);
        output.Write(max);
    }
}

/// <summary>
/// A stretch of an XZ parabola between two of its points (x, z), ordered by x; the length is the
/// straight distance between the ends.
/// </summary>
[Serializable]
public class ParabolRange : Range<Vector2>, ISerializable {
    public ParabolRange(){}
    public ParabolRange(Vector2 v1, Vector2 v2) : base(v1,v2) {}

    public override int Compare(Vector2 v1, Vector2 v2) {
        return v1.x.CompareTo(v2.x);
    }
    public override float Distance(Vector2 v1, Vector2 v2) {
        // Two points with equal x compare equal yet can lie apart, so their Distance may still be
        // nonzero.
        return Vector2.Distance(v1,v2);
    }

    public void ReadFrom(BinaryReader input) {
        min = input.ReadVector2();
        max = input.ReadVector2();
    }
    public void WriteTo(BinaryWriter output) {
        IOUtility.Write(output,min);
        IOUtility.Write(output,max);
    }
}

public class ParabolRange2 : Range2<Vector2,float,ParabolRange,FloatRange> {}

[Serializable]
public class ParabolRange3 : Range3<Vector2,float,float,ParabolRange,FloatRange,FloatRange>, ISerializable {
    public ParabolRange3(){}
    public ParabolRange3(ParabolRange xRange, FloatRange yRange, FloatRange zRange) : base(xRange,yRange,zRange) {}

    public void ReadFrom(BinaryReader input) {
        // Each part is read through SerializationUtility in the same x, y, z order WriteTo uses.
        x = SerializationUtility.Read<ParabolRange>(input);
        y = SerializationUtility.Read<FloatRange>(input);
        z = SerializationUtility.Read<FloatRange>(input);
    }
    public void WriteTo(BinaryWriter output) {
        SerializationUtility.Write<ParabolRange>(output,x);
        SerializationUtility.Write<FloatRange>(output,y);
        SerializationUtility.Write<FloatRange>(output,z);
    }
}
