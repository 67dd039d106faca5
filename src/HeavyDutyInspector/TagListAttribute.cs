/*
 * Property attribute holding a single flag, canDeleteFirstElement, which is true unless the
 * constructor is given false.
 */
using UnityEngine;

namespace HeavyDutyInspector
{
    public class TagListAttribute : PropertyAttribute
    {
        public TagListAttribute(bool canDeleteFirstElement = true)
        {
            this.canDeleteFirstElement = canDeleteFirstElement;
        }

        public bool canDeleteFirstElement { get; private set; }
    }
}
