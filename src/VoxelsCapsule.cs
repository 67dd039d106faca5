/*
 * Enumerates the voxels covered by a sphere of the given radius moving from start to end. The full
 * sphere is yielded at start. At each later step of the VoxelsLine between the two, only
 * precomputed sphere offsets not covered at the previous center are yielded, picked by which axes
 * that step changed.
 */
using System.Collections.Generic;
using UnityEngine;
// https://stackoverflow.com/questions/34020468/find-voxels-on-capsule-using-bresenhams-line-algorithm
public class VoxelsCapsule : IEnumerable<vec3i> {
	public vec3i start;
	public vec3i end;
	public float radius;

	public VoxelsCapsule(vec3i start, vec3i end, float radius) {
		this.start = start;
		this.end = end;
		this.radius = radius;
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public IEnumerator<vec3i> GetEnumerator() {
		var start = this.start;
		var end = this.end;
		var radius = this.radius;
		var inc = vec3i.Sign(end - start);
		var sqrRadius = radius * radius;
		// there's 8 possible quadratic sphere masks when the center between them could change
		var sphereBorders = new List<vec3i>[] {
			new List<vec3i>(), new List<vec3i>(), new List<vec3i>(), new List<vec3i>(),
			new List<vec3i>(), new List<vec3i>(), new List<vec3i>(), new List<vec3i>(),
		};
		var maskDeltas = new vec3i[] {
			new vec3i(0, 0, 0),
			new vec3i(inc.x, 0, 0),
			new vec3i(0, inc.y, 0),
			new vec3i(inc.x, inc.y, 0),
			new vec3i(0, 0, inc.z),
			new vec3i(inc.x, 0, inc.z),
			new vec3i(0, inc.y, inc.z),
			new vec3i(inc.x, inc.y, inc.z),
		};
		// render start sphere and create borders
		foreach (var voxel in new VoxelsSphere(vec3i.zero, radius)) {
			// Offset voxel joins list i when voxel plus delta i is at or beyond the radius, i.e.
			// center+voxel lay outside the sphere around the previous center. List 0 stays empty.
			for (var i = 7; i > 0; i--) {
				if (((Vector3)(voxel + maskDeltas[i])).sqrMagnitude >= sqrRadius) {
					sphereBorders[i].Add(voxel);
				}
			}
			yield return start + voxel;
		}
		// render right cylinder
		var lastCenter = start;
		var centersLine = new VoxelsLine(start, end);
		var centersEnum = centersLine.GetEnumerator();
		// The line's first point is start, whose sphere was already yielded.
		if (!centersEnum.MoveNext()) {
			yield break;
		}
		while (centersEnum.MoveNext()) {
			var center = centersEnum.Current;
			var mask = 0;
			// Bit i is set when axis i changed, matching maskDeltas: a step that changes x and z
			// uses list 5.
			for (var i = 2; i >= 0; i--) {
				if (center[i] != lastCenter[i]) {
					mask |= 1 << i;
				}
			}
			lastCenter = center;
			var borders = sphereBorders[mask];
			for (var i = borders.Count - 1; i >= 0; i--) {
				yield return center + borders[i];
			}
		}
	}
}
