using UnityEngine;
using Events = UnityEngine.Events;

/// <summary>
/// Instantiate a desired model X times to the children of the object the script is attached to.
/// This script is useful if we want to instantiate many objects but do not want to make the (already complex) transform hierarchy harder to see.
/// </summary>
public class InstantiateChildrenOnStart : MonoBehaviour
{
    [Header("Instantiation parameters")]
    public GameObject model;
    public int count = 1;

    [Header("Events")]
    public GameObjectEvent onNewInstance = new GameObjectEvent();
    public Events.UnityEvent onDone = new Events.UnityEvent();

    // Use this for initialization
    void Start ()
    {
        // Without a model neither event fires.
        if (model == null)
            return;
        // A count of zero or less creates nothing, but onDone still fires.
        for(int i=count;i>0;--i)
        {
            GameObject go = GameObject.Instantiate(model);
            // worldPositionStays false keeps the model's local position, rotation and scale
            // relative to this parent.
            go.transform.SetParent(transform, false);
            onNewInstance.Invoke(go);
        }
        onDone.Invoke();
	}
}
