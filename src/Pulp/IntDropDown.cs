/*
 * Int dropdown whose labels come from string.Format with format; for example, "{0}" gives "5".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pulp
{
    public class IntDropDown : AbstractDropDown<int, IntEvent>
    {
        public string format = "{0}";

        protected override UnityEngine.UI.Dropdown.OptionData ToOptionData(int item)
        {
            return new Dropdown.OptionData(string.Format(format, item));
        }
    }
}
