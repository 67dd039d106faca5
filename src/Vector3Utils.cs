/*
 * Extension methods that copy two components of a Vector3, in the order the name gives, into a
 * Vector2; v.zx() returns (v.z, v.x).
 */
using UnityEngine;

public static class Vector3Utils {
    public static Vector2 xy(this Vector3 v) { return new Vector2(v.x,v.y); }
    public static Vector2 xz(this Vector3 v) { return new Vector2(v.x,v.z); }
    public static Vector2 yz(this Vector3 v) { return new Vector2(v.y,v.z); }
    public static Vector2 yx(this Vector3 v) { return new Vector2(v.y,v.x); }
    public static Vector2 zx(this Vector3 v) { return new Vector2(v.z,v.x); }
    public static Vector2 zy(this Vector3 v) { return new Vector2(v.z,v.y); }
}
