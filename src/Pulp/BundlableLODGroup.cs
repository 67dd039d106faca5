/*
 * Keeps LOD levels out of the LODGroup until the asset bundle queries on their renderers have
 * loaded. Start records every level with its unloaded queries that pass the filter and subscribes
 * to their onLoaded events. Each load removes that query from all levels. UpdateLODs then rebuilds
 * the group from the levels with nothing pending, keeping their original LOD data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	[RequireComponent(typeof(LODGroup))]
	public class BundlableLODGroup : MonoBehaviour
	{
		class LODInfos
		{
			public LOD lod;
			public List<AssetBundleQuery> pendingQueries = new List<AssetBundleQuery>();
			public LODInfos(LOD lod)
			{
				this.lod = lod;
			}
		}

		[Header("Queries filter (Set None to wait for all queries)")]
		public AssetBundleQueryCondition queriesToWaitFilter;

		LODInfos[] pendingLODs = null;

		public bool ShouldWait(AssetBundleQuery query)
		{
			return queriesToWaitFilter == null || queriesToWaitFilter.Test(query);
		}

		void Start ()
		{
			LODGroup group = GetComponent<LODGroup>();
			LOD[] lods = group.GetLODs();
			int num = lods.Length;

			pendingLODs = new LODInfos[lods.Length];

			for(int i = num - 1; i >=0 ; i--)
			{
				LODInfos info = pendingLODs[i] = new LODInfos(lods[i]);
				Renderer[] renderers = lods[i].renderers;
				for(int j = renderers.Length - 1; j >= 0; j --)
				{
					Renderer r = renderers[j];
					if(r == null)
						continue;

					var queries = r.GetComponents<AssetBundleQuery>();
					for(int l = queries.Length - 1; l >= 0; l--)
					{
						var query = queries[l];
						// Queries that are already loaded, such as those served from the cache in
						// their own Start, or that the filter rejects are not waited for.
						if(query.IsLoaded || !ShouldWait(query))
							continue;
						
						info.pendingQueries.Add(query);
						query.onLoaded.AddListener(OnQueryLoaded);
					}
				}
			}
			UpdateLODs();
		}

		void OnQueryLoaded(AssetBundleQuery query)
		{
			query.onLoaded.RemoveListener(OnQueryLoaded);
			
			for(int i = pendingLODs.Length - 1; i >= 0; i--)
			{
				// A renderer can appear in several levels, so the query is removed from each.
				pendingLODs[i].pendingQueries.Remove(query);
			}
			UpdateLODs();
		}

		void UpdateLODs()
		{
			// BUG : Should not happen ...
			if(this == null)
				return;
			int num = 0;
			for(int i = pendingLODs.Length - 1; i >= 0 ; i--)
			{
				// If all queries are solved
				if(pendingLODs[i].pendingQueries.Count == 0)
				{
					num++;
				}
			}
			
			// Keeps level order: with three levels and level 1 pending, num is 2 and the group
			// gets levels 0 and 2.
			LOD[] lods = new LOD[num];
			int loddex = num - 1;

			for(int i = pendingLODs.Length - 1; i >= 0 ; i--)
			{
				// If all queries are solved
				if(pendingLODs[i].pendingQueries.Count == 0)
				{
					lods[loddex] = pendingLODs[i].lod;
					loddex --;
				}
			}

			GetComponent<LODGroup>().SetLODs(lods);
		}
	}
}
