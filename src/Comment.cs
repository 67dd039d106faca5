using UnityEngine;

/// <summary>
/// This component is meant for comments and has no influence on the application behaviour.
/// 
/// Once deserialized, it is destroyed.
/// </summary>
public class Comment : MonoBehaviour, ISerializationCallbackReceiver {
	/// <summary>
	/// The comment.
	/// </summary>
	[TextArea]
	public string comment;
	
	public void OnBeforeSerialize() {
	}
	
	/// <summary>
	/// Runs on every deserialization, so the comment stays out of the running application.
	/// </summary>
	public void OnAfterDeserialize() {
		Destroy(this);
	}
}
