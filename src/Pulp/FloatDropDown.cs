/*
 * Float dropdown with labels built from format; SelectedItem matches floats approximately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{
    public class FloatDropDown : AbstractDropDown<float, FloatEvent>
    {
        /// <summary>
        /// Applied with string.Format; for example, "{0:N2}" turns 1234.5 into "1,234.50" under an
        /// English culture.
        /// </summary>
        public string format = "{0:N2}";

        protected override UnityEngine.UI.Dropdown.OptionData ToOptionData(float item)
        {
            return new Dropdown.OptionData(string.Format(format, item));
        }

        public override float SelectedItem
        {
            get
            {
                return base.SelectedItem;
            }
            set
            {
                // Mathf.Approximately tolerates rounding, so 0.1f+0.2f still finds a 0.3f option.
                // No match gives -1.
                SelectedIndex = options != null ?
                    options.FindIndex((v) => { return Mathf.Approximately(v, value); }) :
                    -1;
            }
        }
    }
}
