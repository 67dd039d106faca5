/*
 * Reads and moves per-character quads in a UI text vertex list, where each character owns six
 * consecutive vertices. All helpers index a character at index times six, and GetLineEnd uses the
 * character bounds to find where a line ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public static class TextEffectUtils
{
	public static int GetCharacterCount(List<UIVertex> vertexList) {
		// Integer division drops a trailing partial group, so 20 vertices give 3 characters.
		return vertexList.Count / 6;
	}
	
	public static void GetCharacterPos(List<UIVertex> vertexList, int index, out float xMin, out float xMax, out float yMin, out float yMax) {
		index *= 6;
		Vector3 pos = vertexList[index].position;
		index ++;
		
		xMin = xMax = pos.x;
		yMin = yMax = pos.y;
		
		// Checks the five vertices after the first one, which seeded the bounds.
		for (int i=5; i>0; i--) {
			pos = vertexList[index].position;
			if (pos.x < xMin) {
				xMin = pos.x;
			} else if (pos.x > xMax) {
				xMax = pos.x;
			}
			if (pos.y < yMin) {
				yMin = pos.y;
			} else if (pos.y > yMax) {
				yMax = pos.y;
			}
			index ++;
		}
	}
	
	public static void TranslateCharacter(List<UIVertex> vertexList, int index, Vector3 delta) {
		index *= 6;
		for (int i=5; i>=0; i--) {
			UIVertex vertex = vertexList[index];
			vertex.position += delta;
			vertexList[index] = vertex;
			index ++;
		}
	}
	
	public static float GetCurrentFontSize(this Text text) {
		return (text.resizeTextForBestFit) ? text.cachedTextGenerator.fontSizeUsedForBestFit : text.fontSize;
	}
	
	public static int GetLineEnd(List<UIVertex> vertexList, int startIndex) {
		int characterCount = GetCharacterCount(vertexList);
		// Past the end, the start index is returned unchanged.
		if (startIndex >= characterCount) {
			return startIndex;
		}
		
		float xMin, xMax, yMin, yMax;
		GetCharacterPos(vertexList, startIndex, out xMin, out xMax, out yMin, out yMax);
		float maxY = yMax;
		float minY = yMin;
		
		int index = startIndex;
		while (index < characterCount) {
			GetCharacterPos(vertexList, index, out xMin, out xMax, out yMin, out yMax);
			// A character joins the line while its top reaches the line's lowest bottom so far;
			// after a first character at y 0 to 10, one spanning -20 to -5 breaks the line and its
			// index is returned.
			if (yMax >= minY) {
				maxY = Mathf.Max(yMax, maxY);
				minY = Mathf.Min(yMin, minY);
			} else {
				break;
			}
			index ++;
		}
		
		return index;
	}
}
