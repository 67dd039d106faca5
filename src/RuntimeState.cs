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
	/// Unity deserializes this component off the main thread; the serialized _active flag is
	/// applied to the GameObject in Awake.
	/// </summary>
	public void OnAfterDeserialize()
	{
	}

	private void Awake()
	{
        gameObject.SetActive(_active);
	}
}
