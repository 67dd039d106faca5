/*
 * Query that puts one of its bundle's meshes, chosen by meshPosition, on the MeshFilter once every
 * shared material of the renderer is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
	[RequireComponent(typeof(MeshFilter))]
	public class AssetBundlesQueriableMesh : AssetBundleQuery<Mesh>
	{
		public int meshPosition;

		public int currentPriority;
		public override int CurrentPriority
		{
			get {return currentPriority;}
			set {currentPriority = value;}
		}
		public override int DefaultPriority { get { return 0; } }

		public override string BundleNameSuffix { get { return "_asset"; } }

		protected override void OnLoaded(Mesh[] value)
		{
			StartCoroutine(OnLoadedCoroutine(value));
		}

		private IEnumerator OnLoadedCoroutine(Mesh[] value)
		{
			MeshRenderer renderer = GetComponent<MeshRenderer>();
			// Wait for every materials before displaying mesh
			bool allMaterials = false;
			while(!allMaterials)
			{
				allMaterials = true;
				// Checked once per frame, so the mesh appears a frame later even when every slot
				// is already filled.
				for(int i = renderer.sharedMaterials.Length - 1; i >= 0; i--)
				{
					if(renderer.sharedMaterials[i] == null)
						allMaterials = false;
				}
				yield return null;
			}
			
			Mesh mesh = value[meshPosition];
			if(mesh.isReadable)
			{
				// Sends the data to the GPU and drops the CPU copy, making the mesh unreadable.
				mesh.UploadMeshData(true);
			}
			GetComponent<MeshFilter>().sharedMesh = mesh;
		}
	}
}
