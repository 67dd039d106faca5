/*
 * Wraps a Unity Bounds so it collides with any bounds it intersects.
 */
using UnityEngine;

public class BoundsCollidableBounds : IBoundsCollidable {

	public Bounds bounds;

	public BoundsCollidableBounds(Bounds bounds) {
		this.bounds = bounds;
	}

	public bool CollidesBounds(Bounds other) {
		return this.bounds.Intersects(other);
	}

}
