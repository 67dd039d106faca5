/*
 * Lets an object report whether it intersects the sphere given by a center and a radius.
 */
using UnityEngine;

public interface ISphereCollidable
{
	bool CollidesSphere(Vector3 center, float radius);
}
