/*
 * A ScriptableObject asset holding one shared Color, white by default. It fires onValueChange when
 * the Color setter actually changes the value, and again on every inspector edit through
 * OnValidate.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    [CreateAssetMenu(menuName = "PulpBundle/ColorAsset")]
    public class ColorAsset : BetterScriptableObject, IValueChangeNotifier
    {
        [SerializeField]
        private Color color = Color.white;

        public UnityEvent onValueChange = new UnityEvent();

        public Color Color
        {
            get { return color; }
            set
            {
                // Assigning the color it already holds does nothing, so listeners are not called
                // for repeated sets.
                if ( value != color )
                {
                    color = value;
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
