/*
 * Fires onAwake from Unity's Awake callback, once, when the component's object first becomes
 * active.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public class OnAwakeTrigger : MonoBehaviour
    {
        public UnityEvent onAwake = new UnityEvent();

    //======================================================

    private void Awake()
        {
            onAwake.Invoke();
        }
    }
}
