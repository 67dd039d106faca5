using UnityEngine;

public static class RandomUtils
{
    /// <summary>
    /// Get a random point in a box area.
    /// </summary>
    /// <param name="area">The 3D area from where we want the random positions.</param>
    /// <returns>the random position.</returns>
    public static Vector3 RandomInBox(Bounds area)
    {
        Vector3 p = area.center;
        float xr = area.extents.x;
        float yr = area.extents.y;
        float zr = area.extents.z;
        // Each axis is uniform over the full extent, and an axis with zero extent keeps the center
        // coordinate.
        float px = p.x + Random.Range(-xr, xr);
        float py = p.y + Random.Range(-yr, yr);
        float pz = p.z + Random.Range(-zr, zr);
        p.Set(px, py, pz);
        return p;
    }

    /// <summary>
    /// Get a random point in a sphere area.
    /// </summary>
    /// <param name="area">The 3D area from where we want the random positions.</param>
    /// <returns>the random position.</returns>
    public static Vector3 RandomInSphere(Bounds area)
    {
        Vector3 p = area.center;
        // Only extents.x is used as the radius; the y and z extents are ignored.
        float r = area.extents.x;
        Vector3 p2 = Random.insideUnitSphere * r;
        return p + p2;
    }
    public static Vector3 RandomInCylinder(Vector3 pos, float height, float radius)
    {
        Vector2 pos2 = Random.insideUnitCircle * radius;
        // x and z are offset by a sample around the given position, and y by a value between 0
        // and height.
        pos.x += pos2.x;
        pos.z += pos2.y;
        pos.y += Random.Range(0, height);
        return pos;
    }
}
