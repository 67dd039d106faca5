/*
 * Shared loader that downloads asset bundles and extracts their assets through four stages:
 * waiting downloads, current downloads, waiting extracts and current extracts, each a dictionary
 * keyed by request name. Add registers callers on one item per name. Once Start has tried to fetch
 * the bundle version, Update moves items forward by priority within the concurrency limits. The
 * download and extract coroutines raise item events, whose handlers move or drop the item and call
 * back with the result. Requests for the AssetBundle type itself skip extraction and receive the
 * bundle once downloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	public class AssetBundlesQueue : MonoBehaviour
	{
		[Serializable]
		public class ExtractedAssetBundleItemEvent : UnityEvent<AssetBundleItem, UnityEngine.Object[]> {}
		[Serializable]
		public class DownloadedAssetBundleItemEvent : UnityEvent<AssetBundleItem> {}

		/// <summary>
		/// One bundle request shared by every caller of the same name; requestCount counts those
		/// callers and callbacks holds one listener per Add.
		/// </summary>
		[Serializable]
		public class AssetBundleItem
		{
			public const string errorMessage = "[AssetBundleItem] {0} error for {1}";

			[Header("Info")]
			public string name;
			public Type type;
			public Func<int> getPriority;
			public bool fail = false;
			public AssetBundle assetBundle;
			public int requestCount = 0;

			[Header("Progress")]
			public float downloadProgress = 0.0f;
			public float extractProgress = 0.0f;
			public IEnumerator currentCoroutine;

			[Header("Events")]
			public ExtractedAssetBundleItemEvent onItemLoaded =
				new ExtractedAssetBundleItemEvent();
			public DownloadedAssetBundleItemEvent onItemDownloaded =
				new DownloadedAssetBundleItemEvent();
			public PulpEvent<System.Object> callbacks = new PulpEvent<System.Object>();

			public float TotalProgress
			{
				// Averages the two stages: download done and extract half done give 0.5 * (1 +
				// 0.5) = 0.75.
				get { return 0.5f * (downloadProgress + extractProgress); }
			}

			public AssetBundleItem(string name, Type type, Func<int> getPriority)
			{
				this.name = name;
				this.type = type;
				this.getPriority = getPriority;
			}

			private AssetBundleItem() {}
		}

		// Singleton
		private static AssetBundlesQueue instance = null;
		/// <summary>
		/// Set by the first instance to awake and cleared in OnDestroy; queries use it and check it
		/// for null when stopping.
		/// </summary>
		public static AssetBundlesQueue Instance { get{ return instance; } }

		[Space]
		public CompositePath rootUrl;
		[Space]
		public bool dontUseCache = false;
		public AssetBundlesId bundleId;

		private int lastFrameCount = 0;
		private bool ready = false;

		/// <summary>
		/// Upper bounds on how many downloads and extractions RefreshQueues keeps running at once.
		/// </summary>
		[Header("Parameters")]
		[Range(1, 20)]
		public int maxAsyncDownload = 1;
		[Range(1, 20)]
		public int maxAsyncExtraction = 1;

		[Header("Queues")]
		[SerializeField]
		private Dictionary<string, AssetBundleItem> waitingDownloads =
			new Dictionary<string, AssetBundleItem>();
		[SerializeField]
		private Dictionary<string, AssetBundleItem> currentDownloads =
			new Dictionary<string, AssetBundleItem>();
		[SerializeField]
		private Dictionary<string, AssetBundleItem> waitingExtracts =
			new Dictionary<string, AssetBundleItem>();
		[SerializeField]
		private Dictionary<string, AssetBundleItem> currentExtracts =
			new Dictionary<string, AssetBundleItem>();

		[SerializeField]
		private UnityEvent onReady = new UnityEvent();
		[SerializeField]
		private FloatEvent onProgressChange = new FloatEvent();
		[SerializeField]
		private UnityEvent onQueuesEmpty = new UnityEvent();
		[SerializeField]
		private UnityEvent onQueuesFilled = new UnityEvent();

		// Get count
		public int CurrentCount
		{
			get
			{
				return waitingDownloads.Count + currentDownloads.Count
						+ waitingExtracts.Count + currentExtracts.Count;
			}
		}

		public void Add<TYPE>(string name, Func<int> getPriority, UnityAction<TYPE[]> onLoaded)
			where TYPE : UnityEngine.Object
		{
			// Fires onQueuesFilled only when the first item arrives in an empty queue.
			if(CurrentCount == 0)
			{
				onQueuesFilled.Invoke();
			}
			AssetBundleItem item;
			// A second Add with the same name joins the existing item at whatever stage it is in,
			// keeping the first caller's type and priority source.
			if(!TryFindItem(name, out item))
			{
				item = new AssetBundleItem(name, typeof(TYPE), getPriority);

				item.onItemDownloaded.AddListener(OnItemDownloaded);
				// Bundle requests stop after download, so only other types get an extraction
				// listener.
				if(typeof(TYPE) != typeof(AssetBundle))
				{
					item.onItemLoaded.AddListener(
						delegate(AssetBundleItem i, UnityEngine.Object[] o)
						{
							// A failed extract gives null; the item then leaves the queue unanswered.
							OnItemExtracted<TYPE>(i, o != null ? o.Extract<TYPE>() : null);
						});
				}
				waitingDownloads.Add(name, item);
			}
			++item.requestCount;

			item.callbacks.AddListener(delegate(System.Object result) {
				onLoaded.Invoke( (TYPE[]) result );
			});
		}

		// Remove queries waiting for this bundle; the item stays while another request still waits for it
		public void Remove(string name)
		{
			AssetBundleItem item;
			// When the count drops to zero, control falls through and the item is dropped from
			// whichever stage holds it; an unknown name changes nothing.
			if(TryFindItem(name, out item) && --item.requestCount > 0)
			{
				return;
			}
			if(waitingDownloads.TryGetValue(name, out item))
			{
				waitingDownloads.Remove(item.name);
			}
			else if(currentDownloads.TryGetValue(name, out item))
			{
				StopCoroutine(item.currentCoroutine);
				currentDownloads.Remove(item.name);
			}
			else if(waitingExtracts.TryGetValue(name, out item))
			{
				// Extraction has not started here, so only the bundle needs unloading; false keeps
				// assets already loaded from it.
				item.assetBundle.Unload(false);
				waitingExtracts.Remove(item.name);
			}
			else if(currentExtracts.TryGetValue(name, out item))
			{
				// Stopping the coroutine means its events never fire, so the item is removed here
				// instead.
				StopCoroutine(item.currentCoroutine);
				item.assetBundle.Unload(false);
				currentExtracts.Remove(item.name);
			}
		}

		void Awake()
		{
			if(instance == null)
			{
				instance = this;
			}
			else
			{
				Debug.LogError("[AssetBundleQueue] Loaded twice");
			}
		}

		IEnumerator Start()
		{
			// WAAAAAARNIIIIINNNNG IF CALLED TOO EARLY
			WWW www = new WWW(rootUrl + "bundle_version.txt");

			while(!www.isDone)
			{
				yield return null;
			}

			// On a download error or unparsable text, BundleVersion is not set, yet the queue
			// still becomes ready below.
			if(string.IsNullOrEmpty(www.error))
			{
				int version;
				if(int.TryParse(www.text, out version))
				{
					bundleId.BundleVersion = version;
				}
				else
				{
					Debug.LogError("[AssetBundleQueue] Cannot parse bundle id from '"
									+ www.text + "'");
				}
			}
			else
			{
				Debug.LogError("[AssetBundleQueue] Error during download '"+ www.error + "'");
			}

			// Wait for initialisation before sending request
			ready = true;
			onReady.Invoke();
		}

		void Update()
		{
			if(!ready)
			{
				return;
			}
			if(!Continue())
			{
				return;
			}
			RefreshQueues();
			RefreshProgress();
		}
		void OnDestroy()
		{
			instance = null;
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		/// <summary>
		/// Called when a download coroutine ends. The item leaves currentDownloads in every case,
		/// so a failed item of another type is dropped without calling back.
		/// </summary>
		private void OnItemDownloaded(AssetBundleItem item)
		{
			if(!item.fail)
			{
				if(item.type == typeof(AssetBundle))
				{
					item.callbacks.Invoke(new AssetBundle[]{item.assetBundle});
				}
				else
				{
					// Other types wait for extraction, which RefreshQueues starts on a later
					// frame.
					waitingExtracts.Add(item.name, item);
				}
			}
			else if(item.type == typeof(AssetBundle))
			{
				// A failed download answers with a null bundle, so the caller stops waiting.
				item.callbacks.Invoke(new AssetBundle[]{null});
			}
			currentDownloads.Remove(item.name);
		}

		private void OnItemExtracted<TYPE>(AssetBundleItem item, TYPE[] obj)
		{
			if(!item.fail)
			{
				item.callbacks.Invoke(obj);
			}
			currentExtracts.Remove(item.name);
		}

		private bool TryFindItem(string name, out AssetBundleItem item)
		{
			return waitingDownloads.TryGetValue(name, out item)
					|| currentDownloads.TryGetValue(name, out item)
					|| waitingExtracts.TryGetValue(name, out item)
					|| currentExtracts.TryGetValue(name, out item);
		}

		private bool Continue()
		{
			// Returns false while empty. It raises onQueuesEmpty only on the first empty frame
			// after a non-empty one, reporting full progress and unloading unused assets.
			int count = CurrentCount;
			if(count == 0)
			{
				if(lastFrameCount > 0)
				{
					onProgressChange.Invoke(1f);
					onQueuesEmpty.Invoke();
					Resources.UnloadUnusedAssets();
				}
				lastFrameCount = 0;
				return false;
			}
			else
			{
				lastFrameCount = count;
				return true;
			}
		}

		private void RefreshProgress()
		{
			int count = CurrentCount;
			float progress = 1f;
			if(count > 0)
			{
				// Items still waiting to download weigh 0 here, e.g. 1 current download and 1 current
				// extract give (0.25 + 0.75) / 2 = 0.5.
				progress = 0.25f * currentDownloads.Count
								+ 0.5f * waitingExtracts.Count
								+ 0.75f * currentExtracts.Count;
				progress /= count;
			}
			onProgressChange.Invoke(progress);
		}

		private float CumulProgress(IEnumerable<AssetBundleItem> items)
		{
			float sum = 0;
			foreach(AssetBundleItem item in items)
			{
				sum += item.TotalProgress;
			}
			return sum;
		}

		private void RefreshQueues()
		{
			// Fills free download slots from the highest-priority waiting items; with
			// maxAsyncDownload 2 and one download running, one more starts.
			while(currentDownloads.Count < maxAsyncDownload && waitingDownloads.Count > 0)
			{
				// Get best item
				AssetBundleItem item = GetHighestPriorityItem(waitingDownloads.Values);

				// Move it to currentDownload
				waitingDownloads.Remove(item.name);
				currentDownloads.Add(item.name, item);

				// Start it
				item.currentCoroutine = Download(item, rootUrl);
				// The coroutine is kept on the item so Remove can stop it.
				StartCoroutine(item.currentCoroutine);
			}

			while(currentExtracts.Count < maxAsyncExtraction && waitingExtracts.Count > 0)
			{
				// Get best item
				AssetBundleItem item = GetHighestPriorityItem(waitingExtracts.Values);

				// Move it to currentExtract
				waitingExtracts.Remove(item.name);
				currentExtracts.Add(item.name, item);

				// Start it
				item.currentCoroutine = Extract(item);
				StartCoroutine(item.currentCoroutine);
			}
		}

		private AssetBundleItem GetHighestPriorityItem(IEnumerable<AssetBundleItem> items)
		{
			// Priorities are read from each caller's function at this point, so they can change
			// while an item waits. On ties the first item enumerated wins, because only a strictly
			// greater priority replaces it.
			int highestPriority = int.MinValue;
			AssetBundleItem highestPriorityJob  = null;
			foreach(var item in items)
			{
				int itemPriority = item.getPriority();
				if(itemPriority > highestPriority)
				{
					highestPriority = itemPriority;
					highestPriorityJob = item;
				}
			}
			return highestPriorityJob;
		}

		public IEnumerator Download(AssetBundleItem item, CompositePath url)
		{
			// With dontUseCache every call downloads; otherwise Unity's cache is reused when it
			// holds this URL at BundleVersion.
			WWW www = ((dontUseCache) ? new WWW((string) url + item.name)
						: WWW.LoadFromCacheOrDownload((string) url + item.name, bundleId.BundleVersion));

			while(!www.isDone)
			{
				item.downloadProgress = www.progress;
				yield return null;
			}
			item.downloadProgress = 1f;

			if(string.IsNullOrEmpty(www.error))
			{
				item.assetBundle = www.assetBundle;
			}
			else
			{
				Debug.LogError(string.Format(AssetBundleItem.errorMessage,
								"Download", (string) url + item.name + "\n" + www.error));
				item.fail = true;
			}
			item.currentCoroutine = null;
			item.onItemDownloaded.Invoke(item);
		}

		public IEnumerator Extract(AssetBundleItem item)
		{
			// Loads only assets of the item's type, such as every Mesh in the bundle for a mesh
			// query.
			AssetBundleRequest request = item.assetBundle.LoadAllAssetsAsync(item.type);

			while(!request.isDone)
			{
				item.extractProgress = request.progress;
				yield return null;
			}
			item.extractProgress = 1f;

			if(request.allAssets.Length > 0)
			{
				// Listeners run before the bundle is unloaded; false keeps the extracted assets
				// usable.
				item.onItemLoaded.Invoke(item, request.allAssets);
				item.assetBundle.Unload(false);
			}
			else
			{
				Debug.LogError(string.Format(AssetBundleItem.errorMessage,
								"Extract", name));
				item.assetBundle.Unload(false);
				item.fail = true;
				// Si échec ; onItemLoaded null !
				item.onItemLoaded.Invoke(item, null);
			}
			item.currentCoroutine = null;
			item.assetBundle = null;
		}
	}
}
