/*
 * Data-less property attribute used as a marker on serialized fields.
 */
using UnityEngine;

public class ReadOnlyInInspector : PropertyAttribute {
	public ReadOnlyInInspector() {

	}
}
