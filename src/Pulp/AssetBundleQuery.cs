/*
 * Components that request assets of one type from a bundle and apply them when they arrive. On
 * Start a query reuses a result already cached for its bundle name. Otherwise it queues a request
 * with the shared AssetBundlesQueue, keyed by bundle name plus suffix, and the queue reads the
 * query's current priority whenever it picks. On arrival the result is counted in a static cache,
 * applied by the subclass and announced through onLoaded. OnDestroy releases the count and the
 * queued request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	[Serializable]
	public class AssetBundleQueryEvent : UnityEvent<AssetBundleQuery> {}

	public abstract class AssetBundleQuery : MonoBehaviour
	{
		public AssetBundleQueryEvent onLoaded = new AssetBundleQueryEvent();

		public abstract bool IsLoaded { get; }

		public abstract int DefaultPriority {
			get;
		}
		public abstract int CurrentPriority {
			get;
			set;
		}
	}

	public abstract class AssetBundleQuery<TYPE> : AssetBundleQuery
		where TYPE : UnityEngine.Object
	{
		/// <summary>
		/// A static field of a generic class exists once per TYPE, so meshes and materials with the
		/// same bundle name never share entries.
		/// </summary>
		static CountBasedCache<string, TYPE[]> counter =
			new CountBasedCache<string, TYPE[]>();

		[SerializeField]
		private string bundleName = string.Empty;

		private bool isLoaded = false;

		public override bool IsLoaded { get {return isLoaded; } }

		public string BundleName
		{
			get{ return bundleName; }
			set{ bundleName = AssetBundlesUtils.GetBundleName(value); }
		}
		public abstract string BundleNameSuffix { get; }

		void OnValidate()
		{
			bundleName = AssetBundlesUtils.GetBundleName(bundleName);
		}

		public void RestoreDefaultPriority()
		{
			CurrentPriority = DefaultPriority;
		}

		protected virtual void Start()
		{
			Load();
		}

		protected virtual void OnDestroy()
		{
			// Releases this query's share of the cached result, if it loaded, and cancels the
			// queued request.
			if(isLoaded)
				counter.Decrement(bundleName);
			StopLoading();
		}

		protected virtual void Load()
		{
			if(counter.Contains(bundleName))
			{
				OnLoadedObject(counter[bundleName]);
			}
			else
			{
				AssetBundlesQueue.Instance
					.Add<TYPE>(bundleName + BundleNameSuffix,
								() => CurrentPriority,
								OnLoadedObject);
			}
		}

		protected virtual void StopLoading()
		{
			if(AssetBundlesQueue.Instance != null)
			{
				AssetBundlesQueue.Instance.Remove(bundleName + BundleNameSuffix);
			}
		}

		void OnLoadedObject(TYPE[] obj)
		{
			// A query destroyed while another kept the shared request takes no share of the result.
			if(this == null)
				return;
			counter.AddOrIncrement(bundleName, obj);
			OnLoaded(obj);
			isLoaded = true;
			onLoaded.Invoke(this);
		}

		protected abstract void OnLoaded(TYPE[] value);
	}
}
