using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// Integer line walk from start to end with both ends included; the axis with the largest change
/// advances by one on every step.
/// </summary>
public class VoxelsLine : IEnumerable<vec3i> {
	private const int X_AXIS = 0;
	private const int Y_AXIS = 1;
	private const int Z_AXIS = 2;

	public vec3i start;
	public vec3i end;

	public VoxelsLine(vec3i start, vec3i end) {
		this.start = start;
		this.end = end;
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public IEnumerator<vec3i> GetEnumerator() {
		var direction = end - start;
		var lengths = vec3i.Abs(direction);

		// choose dominant axis
		var n = 0;
		var n_max = lengths.x;
		if (lengths.y > n_max) {
			n = 1;
			n_max = lengths.y;
		}
		if (lengths.z > n_max) {
			n = 2;
			n_max = lengths.z;
		}
		// s and t are the two minor axes.
		var s = (n + 1) % 3;
		var t = (n + 2) % 3;

		// Optimization: Determine sign of each step only once instead of in each iteration
		var sign = vec3i.Sign(direction);

		// The starting point given to the constructor.
		var c = start;

		// Counter and denominator for the trangle function adding the legs of the triangle.
		// Initializes with half of the denominator, so both legs will be of equal length for pairs of start/end positions differing only in sign.
		var pos = new vec3i(n_max >> 1);

		// Traverse from start to end on the domimant axis in integer steps
		while (true) {
			yield return c;

			// Stopping once the dominant coordinate reaches end also covers start equal to end,
			// which yields one cell.
			if (c[n] == end[n]) {
				break;
			}

			// Add upper fraction to trangle
			pos[s] += lengths[s];
			// Step one on the lower axis if upper triangle leg equals or surpasses hypothenuse
			if (pos[s] >= n_max) {
				// The minor axis steps once its accumulated share reaches the dominant length,
				// keeping the remainder for later steps.
				pos[s] -= n_max;
				c[s] += sign[s];
			}

			pos[t] += lengths[t];
			if (pos[t] >= n_max) {
				pos[t] -= n_max;
				c[t] += sign[t];
			}

			// Step on dominant axis
			c[n] += sign[n];
		}
	}

	private int SignOf(int value) {
		return value != 0 ? value > 0 ? +1 : -1 : 0;
	}
}
