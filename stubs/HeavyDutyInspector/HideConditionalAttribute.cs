// Stand-in for Heavy-Duty Inspector's HideConditional attribute, written from its callers in src/: marks a field
// that the editor's inspector shows only while the named bool field has the given value. Inspector-only data;
// nothing reads it when the game runs.
using System;
using UnityEngine;

namespace HeavyDutyInspector
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class HideConditionalAttribute : PropertyAttribute
    {
        public HideConditionalAttribute(string conditionBooleanName, bool visibleState)
        {
            this.conditionBooleanName = conditionBooleanName;
            this.visibleState = visibleState;
        }

        public string conditionBooleanName { get; private set; }
        public bool visibleState { get; private set; }
    }
}
