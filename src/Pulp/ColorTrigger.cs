/*
 * Sends a color through onInvoke. The color comes directly from the caller, from a ColorAsset, or
 * from the stored default, and every path ends in Invoke(Color).
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public class ColorTrigger : MonoBehaviour
    {
    // -- Events --
        public ColorEvent onInvoke = new ColorEvent();

        [SerializeField]
        private Color defaultColor = Color.white;

        //======================================================

        public Color DefaultColor
        {
            get
            {
                return this.defaultColor;
            }

            set
            {
                this.defaultColor = value;
            }
        }

        //======================================================

        public void Invoke(Color color)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // call that arrives after destruction does nothing.
            if (this == null)
            {
                return;
            }
            
            this.onInvoke.Invoke(color);
        }

        public void Invoke(ColorAsset colorAsset)
        {
            // A null asset falls back to the default color.
            this.Invoke(colorAsset != null ? colorAsset.Color : this.defaultColor);
        }

        public void InvokeDefault()
        {
            this.Invoke(this.defaultColor);
        }
    }
}
