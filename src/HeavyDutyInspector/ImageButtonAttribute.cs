/*
 * Property attribute storing an image path, a button function name and whether to hide the
 * variable. A leading "assets/", in any case, is removed from the path.
 */
using UnityEngine;

namespace HeavyDutyInspector
{
	public class ImageButtonAttribute : PropertyAttribute
	{
		public ImageButtonAttribute(string imagePath, string buttonFunction, bool hideVariable = false)
		{
			if (imagePath.ToLower().StartsWith("assets/"))
				imagePath = imagePath.Substring(7);

			this.imagePath = imagePath;
			this.buttonFunction = buttonFunction;
			this.hideVariable = hideVariable;
		}

		public string imagePath { get; private set; }
		public string buttonFunction { get; private set; }
		public bool hideVariable { get; private set; }
	}
}
