using UnityEngine;

[DisallowMultipleComponent]
public class RuntimeState : MonoBehaviour,ISerializationCallbackReceiver
{
    [SerializeField]
    private bool _active = true;

    public void OnBeforeSerialize()
	{	
	}

	/// <summary>
	/// Applies the serialized _active flag to the GameObject each time Unity deserializes this
	/// component.
	/// </summary>
	public void OnAfterDeserialize()
	{
        gameObject.SetActive(_active);
	}
}
