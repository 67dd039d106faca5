/*
 * Scene singleton for approximate comparisons with one shared epsilon. Vectors are compared by
 * squared distance, so with 0.001 they match up to about 0.0316 apart, while floats compare their
 * plain difference.
 */
using UnityEngine;

public class Maths : MonoBehaviour
{
    public static Maths instance;
    public float epsilon = 0.001f;

    void Awake()
    {
        instance = this;
    }

    public bool V2Equal(Vector2 a, Vector2 b)
    {
        return Vector2.SqrMagnitude(a - b) <= epsilon;
    }

    public bool V3Equal(Vector3 a, Vector3 b)
    {
        return Vector3.SqrMagnitude(a - b) <= epsilon;
    }

    public bool FloatEqual(float a, float b)
    {
        return Mathf.Abs(a - b) <= epsilon;
    }
}
