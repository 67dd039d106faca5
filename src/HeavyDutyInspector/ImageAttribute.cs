/*
 * Field attribute storing an image path, an alignment and the inherited PropertyAttribute order.
 * It may be applied several times to one field.
 */
using System;
using UnityEngine;

namespace HeavyDutyInspector
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class ImageAttribute : PropertyAttribute
    {
        public ImageAttribute(string imagePath, Alignment alignment = Alignment.Center, int order = 0)
        {
            // The check ignores letter case, so "Assets/Icons/logo.png" becomes "Icons/logo.png";
            // seven is the length of "assets/".
            if (imagePath.ToLower().StartsWith("assets/"))
                imagePath = imagePath.Substring(7);

            this.imagePath = imagePath;
            this.alignment = alignment;
            this.order = order;
        }

        public string imagePath { get; private set; }
        public Alignment alignment { get; private set; }
    }
}
