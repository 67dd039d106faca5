/*
 * A ScriptableObject asset holding one shared bool. It fires onValueChange when the Value setter
 * actually changes the value, and again on every inspector edit through OnValidate.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    [CreateAssetMenu(menuName = "PulpBundle/BoolAsset")]
    public class BoolAsset : BetterScriptableObject, IValueChangeNotifier
    {
        [SerializeField]
        private bool value;

        public UnityEvent onValueChange = new UnityEvent();

        public bool Value
        {
            get { return value; }
            set
            {
                // Assigning the value it already holds does nothing, so listeners are not called
                // for repeated sets.
                if ( value != this.value )
                {
                    this.value = value;
                    onValueChange.Invoke();
                }
            }
        }

        public UnityEvent ValueChangeEvent { get { return onValueChange; } }

        void OnValidate()
        {
            onValueChange.Invoke();
        }
    }
}
