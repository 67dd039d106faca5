/*
 * Declares wire-cube drawing calls, by transform, center and size, or by corner and three edge
 * vectors.
 */
using UnityEngine;

public static class DebugTools {
	public static void DrawWireCube(Transform space, Vector3 center, Vector3 size, Color color, float duration, bool depthTest) {
	}
	
	public static void DrawWireCube(Vector3 v000, Vector3 dx, Vector3 dy, Vector3 dz, Color color, float duration, bool depthTest) {
	}
}
