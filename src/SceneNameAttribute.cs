using UnityEngine;

public class SceneNameAttribute: PropertyAttribute {
	/// <summary>
	/// Scene name can be changed in inspector.
	/// </summary>
	public bool editable;

	public SceneNameAttribute() {

	}

	public SceneNameAttribute(bool editable) {
		this.editable = editable;
	}
}
