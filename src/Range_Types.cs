using UnityEngine;

using System;
using System.IO;


public class ParabolRange2 : Range2<Vector2,float,ParabolRange,FloatRange> {}

/// <summary>
/// Serialized field by field in a fixed order; ReadFrom must read x, y and z in the same order
/// WriteTo writes them, or the stream is misread.
/// </summary>
[Serializable]
public class ParabolRange3 : Range3<Vector2,float,float,ParabolRange,FloatRange,FloatRange>, ISerializable {
    public ParabolRange3(){}
    public ParabolRange3(ParabolRange xRange, FloatRange yRange, FloatRange zRange) : base(xRange,yRange,zRange) {}

    public void ReadFrom(BinaryReader input) {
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
