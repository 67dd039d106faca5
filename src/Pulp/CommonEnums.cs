/*
 * Shared selection, default-setting, axis and color-channel enums.
 */
using UnityEngine;

namespace Pulp
{
	public enum SingleItemSelectMode
	{
		First, Last, Random
	}

	public enum DefaultableBehaviourAwakeAction
	{
		None, SetAsDefaultIfNoDefault, AlwaysSetAsDefault
	}

	public enum Axis3
	{
		/// <summary>
		/// X, Y and Z equal 0, 1 and 2, the same order as Vector3's indexer; None sits outside that
		/// range at -1.
		/// </summary>
		None = -1, X = 0, Y = 1, Z = 2
	}

	public enum ColorLayer
	{
		None = -1, Red = 0, Green = 1, Blue = 2, Alpha = 3, Hue = 4, Saturation = 5, Value = 6, Brightness = 7, Luminance = 8
	}
}
