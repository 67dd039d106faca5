using UnityEngine.Events;
using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// Assigns a texture to a named property of the referenced material, which is "_MainTex" by
	/// default.
	/// </summary>
	public class MaterialTextureSetter : MonoBehaviour
	{
		[SerializeField]
		private Material material;
		[SerializeField]
		private string texturePropertyName = "_MainTex";
		
		public void SetTexture(Texture texture)
		{
			// If the material is null or lacks the property, nothing is assigned and an error is
			// logged with this component as context.
			if(material != null && material.HasProperty(texturePropertyName))
			{
				material.SetTexture(texturePropertyName, texture);
			}
			else
			{
				Debug.LogErrorFormat(this, "[{0}] Material '{1}' has no property '{2}'",
					GetType().Name, material, texturePropertyName);
			}
		}
	}
}
