/*
 * Contract for objects that can test whether they overlap given Unity bounds.
 */
using UnityEngine;

public interface IBoundsCollidable {

	bool CollidesBounds(Bounds bounds);

}
