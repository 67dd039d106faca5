/*
 * Enumerates each integer point whose squared distance from center is at most radius squared, each
 * exactly once. Offsets are built from the largest |dx| down, narrowing the remaining squared
 * radius axis by axis. Points with nonzero offsets are yielded in mirrored sets of 8, 4 or 2. Then
 * the x=0 plane, the x=0,y=0 line and finally the center follow.
 */
using System.Collections.Generic;
using UnityEngine;
// http://stackoverflow.com/a/14101493
public struct VoxelsSphere : IEnumerable<vec3i> {
	public vec3i center;
	public float radius;

	public VoxelsSphere(vec3i center, float radius) {
		this.center = center;
		this.radius = radius;
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public IEnumerator<vec3i> GetEnumerator() {
		// Example radius 1.5: r2 is 2.25 and ir is 1. That yields 10 points with dx ±1, 6 in the
		// x=0 plane with dy ±1, 2 on the z line and the center, 19 in all: every offset with
		// squared length 0, 1 or 2.
		var r2 = radius * radius;
		var ir = Mathf.FloorToInt(radius);
		// x!=0
		for (var dx = ir; dx > 0; dx--) {
			// ryz2 is what remains of r2 after dx. Since dx is at most floor(radius), it stays at
			// least 0 for a non-negative radius, so Sqrt gets a valid argument.
			var ryz2 = r2 - (dx * dx);
			var ryz = Mathf.Sqrt(ryz2);
			var x0 = center.x - dx;
			var x1 = center.x + dx;
			var iryz = Mathf.FloorToInt(ryz);
			for (var dy = iryz; dy > 0; dy--) {
				var dy2 = dy * dy;
				var rz = Mathf.Sqrt(ryz2 - dy2);
				var y0 = center.y - dy;
				var y1 = center.y + dy;
				for (var dz = Mathf.FloorToInt(rz); dz > 0; dz--) {
					var z0 = center.z - dz;
					var z1 = center.z + dz;
					yield return new vec3i(x0, y0, z0);
					yield return new vec3i(x0, y0, z1);
					yield return new vec3i(x0, y1, z0);
					yield return new vec3i(x0, y1, z1);
					yield return new vec3i(x1, y0, z0);
					yield return new vec3i(x1, y0, z1);
					yield return new vec3i(x1, y1, z0);
					yield return new vec3i(x1, y1, z1);
				}
				yield return new vec3i(x0, y0, center.z);
				yield return new vec3i(x0, y1, center.z);
				yield return new vec3i(x1, y0, center.z);
				yield return new vec3i(x1, y1, center.z);
			}
			// Points with dy = 0 are handled here. dz reuses the bound iryz because the remaining
			// squared radius is unchanged.
			for (var dz = iryz; dz > 0; dz--) {
				var z0 = center.z - dz;
				var z1 = center.z + dz;
				yield return new vec3i(x0, center.y, z0);
				yield return new vec3i(x0, center.y, z1);
				yield return new vec3i(x1, center.y, z0);
				yield return new vec3i(x1, center.y, z1);
			}
			yield return new vec3i(x0, center.y, center.z);
			yield return new vec3i(x1, center.y, center.z);
		}
		// x=0, y!=0
		for (var dy = ir; dy > 0; dy--) {
			var dy2 = dy * dy;
			var rz = Mathf.Sqrt(r2 - dy2);
			var y0 = center.y - dy;
			var y1 = center.y + dy;
			for (var dz = Mathf.FloorToInt(rz); dz > 0; dz--) {
				var z0 = center.z - dz;
				var z1 = center.z + dz;
				yield return new vec3i(center.x, y0, z0);
				yield return new vec3i(center.x, y0, z1);
				yield return new vec3i(center.x, y1, z0);
				yield return new vec3i(center.x, y1, z1);
			}
			yield return new vec3i(center.x, y0, center.z);
			yield return new vec3i(center.x, y1, center.z);
		}
		// x=0, y=0
		for (var dz = ir; dz > 0; dz--) {
			yield return new vec3i(center.x, center.y, center.z - dz);
			yield return new vec3i(center.x, center.y, center.z + dz);
		}
		// the center
		yield return center;
	}
}
