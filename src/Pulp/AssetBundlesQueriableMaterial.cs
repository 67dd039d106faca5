/*
 * Query that swaps one slot of the renderer's shared materials for the first material loaded from
 * its bundle.
 */
using UnityEngine;

namespace Pulp
{
	[RequireComponent(typeof(Renderer))]
	public class AssetBundlesQueriableMaterial : AssetBundleQuery<Material>
	{
		public int materialIndex = 0;
		
		public int currentPriority = 0;
		public override int CurrentPriority
		{
			get {return currentPriority;}
			set {currentPriority = value;}
		}

		public override int DefaultPriority { get { return 0; } }

		public override string BundleNameSuffix { get { return string.Empty; } }

		protected override void OnLoaded(Material[] value)
		{
			Renderer renderer = GetComponent<Renderer>();

			// sharedMaterials returns a copy, so the edited array must be assigned back for the
			// change to take effect.
			Material[] materials = renderer.sharedMaterials;

			materials[materialIndex] = value[0];

			renderer.sharedMaterials = materials;

			// Fix shader to use asset shader instead of faulty shader rights
			materials[materialIndex].shader = Shader.Find(materials[materialIndex].shader.name);
		}
	}
}
