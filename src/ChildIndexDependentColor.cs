/*
 * Tints every listed Graphic with a colour picked by this object's sibling index, wrapping round
 * the colour array. It checks on every frame and in edit mode.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChildIndexDependentColor : MonoBehaviour {
	public List<Graphic> targets;
	public Color[] colors = new Color[0];

	private Transform _transform;
	private int lastIndex = -1;

	private void OnValidate() {
		lastIndex = -1;
	}

	private void Awake() {
		_transform = transform;
	}

	private void Update() {
		// With nothing to colour or no colours it stops before the modulo, which would otherwise
		// divide by zero.
		if (targets == null || targets.Count == 0 || colors.Length == 0) {
			return;
		}

		var currIndex = _transform.GetSiblingIndex();

		if (currIndex == lastIndex) {
			return;
		}

		for (var i = targets.Count - 1; i >= 0; --i) {
			var graphic = targets[i];
			if (graphic != null) {
				// For example, index 5 with three colours picks colors[2].
				graphic.color = colors[currIndex % colors.Length];
			}
		}
	}
}
