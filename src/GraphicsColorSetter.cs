/*
 * Paints all target Graphics with one colour chosen from colors by index; an index outside the
 * list is ignored.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GraphicsColorSetter : MonoBehaviour {
	public List<Graphic> targets = new List<Graphic>();
	public List<Color> colors = new List<Color>();

	public void ApplyColor(int index) {
		if (index < 0 || index >= colors.Count) {
			return;
		}

		for (var i = targets.Count - 1; i >= 0; --i) {
			targets[i].color = colors[index];
		}
	}
}
