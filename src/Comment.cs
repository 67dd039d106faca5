using UnityEngine;

/// <summary>
/// This component is meant for comments and has no influence on the application behaviour.
/// 
/// Once awake in the running application, it is destroyed.
/// </summary>
public class Comment : MonoBehaviour, ISerializationCallbackReceiver {
	/// <summary>
	/// The comment.
	/// </summary>
	[TextArea]
	public string comment;
	
	public void OnBeforeSerialize() {
	}
	
	public void OnAfterDeserialize() {
	}
	
	/// <summary>
	/// Runs once the component is loaded, so the comment stays out of the running application;
	/// Destroy is not allowed during deserialization.
	/// </summary>
	void Awake() {
		Destroy(this);
	}
}
