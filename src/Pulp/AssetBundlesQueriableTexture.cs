/*
 * Query that sets the first loaded texture on a named property of one material of the assigned
 * renderer. The texture is applied by a coroutine, which needs the component to be active.
 * OnLoaded starts it when possible, OnEnable starts it later for a texture still pending, and
 * OnDisable stops it while keeping the texture for the next enable.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Pulp
{
	[RequireComponent(typeof(Renderer))]
	public class AssetBundlesQueriableTexture : AssetBundleQuery<Texture>
	{
		public Renderer renderer;
		public int materialIndex;

		public Color savedColor;

		public string textureProperty = string.Empty;

		private Texture textureToApply = null;

		private IEnumerator loadedCoroutine = null;

		public int currentPriority;
		public override int CurrentPriority
		{
			get {return currentPriority;}
			set {currentPriority = value;}
		}
		public override int DefaultPriority { get { return 0; } }

		public override string BundleNameSuffix { get { return string.Empty; } }

		protected override void OnLoaded(Texture[] value)
		{
			// A later result replaces a pending one; a running coroutine reads this field only
			// when it sets the texture.
			textureToApply = value[0];

			if(isActiveAndEnabled && loadedCoroutine == null)
				StartCoroutine(loadedCoroutine = OnLoadedCoroutine());
		}

		protected virtual void OnEnable()
		{
			if(textureToApply != null && loadedCoroutine == null)
				StartCoroutine(loadedCoroutine = OnLoadedCoroutine());
		}

		protected virtual void OnDisable()
		{
			if(loadedCoroutine != null)
			{
				StopCoroutine(loadedCoroutine);
				loadedCoroutine = null;
			}
		}

		IEnumerator OnLoadedCoroutine()
		{
			if(textureToApply != null)
				yield return StartCoroutine(OnLoadedInternalCoroutine());

			// Clearing both lets the texture be applied once per load and lets OnEnable start a
			// new run.
			textureToApply = null;
			loadedCoroutine = null;
		}

		IEnumerator OnLoadedInternalCoroutine()
		{
			// The renderer field is used rather than GetComponent, so it must be assigned even
			// though a Renderer is required on the object.
			if(renderer == null)
			{
				Logging.LogError(Logging.Default, "[AssetBundlesQueriableTexture] renderer is null on '"
					+ name + "'", this);
				yield break;
			}

			if(renderer.sharedMaterials.Length <= materialIndex)
			{
				Logging.LogError(Logging.Default, "[AssetBundlesQueriableTexture] Material index '"
					+ materialIndex + "' is not valid on '"
					+ renderer + "'", this);
				yield break;
			}

			// Wait for the material before applying texture
			while(renderer.sharedMaterials[materialIndex] == null)
			{
				yield return null;
			}

			Material[] materials = renderer.sharedMaterials;
			Material mat = materials[materialIndex];
			// The material is shared, so the first texture set here is kept for every renderer
			// using it.
			if(mat.HasProperty(textureProperty))
			{
				// Already loaded
				if(mat.GetTexture(textureProperty) != null)
				{
					yield break;
				}
				mat.SetTexture(textureProperty, textureToApply);
			}
			else
			{
				Logging.LogError(Logging.Default, "[AssetBundlesQueriableTexture] Material '"
					+ mat.name + "' has no propery '"
					+ textureProperty + "' on '"
					+ renderer + "'", this);
				yield break;
			}

			if(mat.HasProperty("_Color"))
			{
				mat.color = savedColor;
			}
			renderer.sharedMaterials = materials;
		}
 	}
}
