/*
 * Base for shapes that supply a random world-space point, used as a navigation target.
 */
using UnityEngine;

public abstract class RandomPointArea : MonoBehaviour
{
	public abstract Vector3 GetRandomPoint();
}
