/*
 * Declares concrete, non-generic UnityEvent subclasses, one per payload type, each marked
 * Serializable so fields of that type can be saved on components and have listeners set in the
 * inspector. The classes add no members; each only fixes the argument type its listeners take.
 * Most scalar types and strings come in single, array and List forms, and the rest cover engine
 * types such as colors, textures, scenes, transforms, vectors and webcam devices. The conversion
 * components use several of these as their output events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

// Booleans:

[Serializable]
public class BoolEvent : UnityEvent<bool>
{
}

[Serializable]
public class BoolArrayEvent : UnityEvent<bool[]>
{
}

[Serializable]
public class BoolListEvent : UnityEvent<List<bool>>
{
}

// Unsigned byte:

[Serializable]
public class ByteEvent : UnityEvent<byte>
{
}

/// <summary>
/// Matches the byte[] taken by BytesToStringConverter.Invoke, so an event of this type can drive
/// it.
/// </summary>
[Serializable]
public class ByteArrayEvent : UnityEvent<byte[]>
{
}

[Serializable]
public class ByteListEvent : UnityEvent<List<byte>>
{
}

// Chars:

[Serializable]
public class CharEvent : UnityEvent<char>
{
}

[Serializable]
public class CharArrayEvent : UnityEvent<char[]>
{
}

[Serializable]
public class CharListEvent : UnityEvent<List<char>>
{
}

// Signed integers:

[Serializable]
public class IntEvent : UnityEvent<int>
{
}

[Serializable]
public class IntArrayEvent : UnityEvent<int[]>
{
}

[Serializable]
public class IntListEvent : UnityEvent<List<int>>
{
}

// Unsigned integers:

[Serializable]
public class UintEvent : UnityEvent<uint>
{
}

[Serializable]
public class UintArrayEvent : UnityEvent<uint[]>
{
}

[Serializable]
public class UintListEvent : UnityEvent<List<uint>>
{
}

// Signed long integers:

[Serializable]
public class LongEvent : UnityEvent<long>
{
}

[Serializable]
public class LongArrayEvent : UnityEvent<long[]>
{
}

[Serializable]
public class LongListEvent : UnityEvent<List<long>>
{
}

// Unsigned long integers:

[Serializable]
public class UlongEvent : UnityEvent<ulong>
{
}

[Serializable]
public class UlongArrayEvent : UnityEvent<ulong[]>
{
}

[Serializable]
public class UlongListEvent : UnityEvent<List<ulong>>
{
}

// Floats:

[Serializable]
public class FloatEvent : UnityEvent<float>
{
}

[Serializable]
public class FloatArrayEvent : UnityEvent<float[]>
{
}

[Serializable]
public class FloatListEvent : UnityEvent<List<float>>
{
}

// Doubles:

[Serializable]
public class DoubleEvent : UnityEvent<double>
{
}

[Serializable]
public class DoubleArrayEvent : UnityEvent<double[]>
{
}

[Serializable]
public class DoubleListEvent : UnityEvent<List<double>>
{
}

// Strings:

[Serializable]
public class StringEvent : UnityEvent<string>
{
}

[Serializable]
public class StringArrayEvent : UnityEvent<string[]>
{
}

[Serializable]
public class StringListEvent : UnityEvent<List<string>>
{
}

// Objects:

[Serializable]
public class ObjectEvent : UnityEvent<object>
{
}

[Serializable]
public class ObjectArrayEvent : UnityEvent<object[]>
{
}

[Serializable]
public class ObjectListEvent : UnityEvent<List<object>>
{
}

// Dates and times:

[Serializable]
public class DateTimeEvent : UnityEvent<DateTime>
{
}

/// <summary>
/// The nullable form lets a listener be told there is no date, which DateTime, a value type, cannot
/// express on its own.
/// </summary>
[Serializable]
public class NullableDateTimeEvent : UnityEvent<DateTime?>
{
}

// Audio clips:

[Serializable]
public class AudioClipEvent : UnityEvent<AudioClip>
{
}

// Colors:

[Serializable]
public class ColorEvent : UnityEvent<Color>
{
}

/// <summary>
/// Kept separate from ColorEvent because Color32 holds one byte per channel and Color one float,
/// and a listener is bound to one argument type.
/// </summary>
[Serializable]
public class Color32Event : UnityEvent<Color32>
{
}

// Materials:

[Serializable]
public class MaterialEvent : UnityEvent<Material>
{
}

// Meshes:

[Serializable]
public class MeshEvent : UnityEvent<Mesh>
{
}

// Sprites:

[Serializable]
public class SpriteEvent : UnityEvent<Sprite>
{
}

// Textures:

[Serializable]
public class TextureEvent : UnityEvent<Texture>
{
}

[Serializable]
public class Texture2DEvent : UnityEvent<Texture2D>
{
}

[Serializable]
public class RenderTextureEvent : UnityEvent<RenderTexture>
{
}

// Colliders:

[Serializable]
public class ColliderEvent : UnityEvent<Collider>
{
}

// Rects:

namespace Pulp
{
    /// <summary>
    /// Lives in the Pulp namespace, unlike most types here, so code outside it needs a using Pulp
    /// directive or the full name.
    /// </summary>
    [Serializable]
    public class RectEvent : UnityEvent<Rect>
    {
    }
}

// Scenes:

[Serializable]
public class SceneEvent : UnityEvent<Scene>
{
}

// Transform components:

[Serializable]
public class TransformEvent : UnityEvent<Transform>
{
}

[Serializable]
public class RectTransformEvent : UnityEvent<RectTransform>
{
}

// Unity objects, components and game objects:

[Serializable]
public class UnityObjectEvent : UnityEvent<UnityEngine.Object>
{
}

[Serializable]
public class GameObjectEvent : UnityEvent<GameObject>
{
}

[Serializable]
public class CameraEvent : UnityEvent<Camera>
{
}

// Vectors and other geometric primitives:

[Serializable]
public class Vector2Event : UnityEvent<Vector2>
{
}

/// <summary>
/// The output type of FloatToVector3EventTrigger and of RaycastHitPointTrigger.onHit.
/// </summary>
[Serializable]
public class Vector3Event : UnityEvent<Vector3>
{
}

[Serializable]
public class Vector4Event : UnityEvent<Vector4>
{
}

[Serializable]
public class QuaternionEvent : UnityEvent<Quaternion>
{
}

[Serializable]
public class Matrix4x4Event : UnityEvent<Matrix4x4>
{
}

// WebCam:

namespace Pulp
{
    /// <summary>
    /// Also in the Pulp namespace, so outside code must import it to name these webcam events.
    /// </summary>
    [Serializable]
    public class WebCamDeviceEvent : UnityEvent<WebCamDevice>
    {
    }

    /// <summary>
    /// Nullable, so null can be sent where no WebCamDevice applies; the struct alone cannot be
    /// null.
    /// </summary>
    [Serializable]
    public class NullableWebCamDeviceEvent : UnityEvent<WebCamDevice?>
    {
    }

    [Serializable]
    public class WebCamDevicesArrayEvent : UnityEvent<WebCamDevice[]>
    {
    }

    [Serializable]
    public class WebCamTextureEvent : UnityEvent<WebCamTexture>
    {
    }
}
