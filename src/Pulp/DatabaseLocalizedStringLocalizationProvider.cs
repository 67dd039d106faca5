/*
 * Looks up localized strings by requesting them from a DataBase, and queues lookups made while no
 * database is available. Init subscribes to changes of the default database. Each change marks
 * this object dirty for refresh, and Refresh, which reports LateUpdate as its time, replays the
 * queued lookups against whichever database is now found.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Pulp
{
	public class DatabaseLocalizedStringLocalizationProvider : LocalizationProvider, IRefreshable
	{
		[SerializeField]
		[Header("DataBase (Set 'None' to use the default one)")]
		private DataBase dataBase;

		List<Query> pendingQueries = new List<Query>();

		struct Query
		{
			public LocalizedStringKey lsKey;
			public Action<bool, string> callback;

			public Query(LocalizedStringKey lsKey, Action<bool, string> callback)
			{
				this.lsKey = lsKey;
				this.callback = callback;
			}
		}

#region LocalizationProvider
		public override void Init(LocalizationConfig config)
		{
			DataBase.onDefaultInstanceChanged.AddListener(OnDefaultDataBaseChanged);
		}
		
		public override void GetString(string key, string lang, Action<bool, string> callback)
		{
			var db = dataBase ?? DataBase.Default;
			var lsKey = new LocalizedStringKey(key, lang);

			if(db != null)
			{
				GetString(db, lsKey, callback);
			}
			else
			{
				pendingQueries.Add(new Query(lsKey, callback));
			}
		}
#endregion

		void GetString(DataBase db, LocalizedStringKey lsKey, Action<bool, string> callback)
		{	
			var onSuccess = new DataBaseRequestSuccessHandler<LocalizedString>((result) =>
			{
				// The success callback gets the text held by the returned LocalizedString.
				callback.Invoke(true, result.Value.Value);
			});
					
			// Errors report false with an empty string, not the key.
			var onError = new DataBaseRequestErrorHandler((error) => callback.Invoke(false, string.Empty));


			db.Request(lsKey, onSuccess, onError);
		}

		void OnDefaultDataBaseChanged()
		{
			RefreshablesRefresherUtils.SetDirty(this);
		}

	#region IRefreshable
		public RefreshTime RefreshTime
		{
			get
			{
				return RefreshTime.LateUpdate;
			}
		}

		public void Refresh()
		{
			if(pendingQueries.Count == 0)
			{
				return;
			}
			
			var db = dataBase ?? DataBase.Default;

			if(db == null)
			{
				return;
			}

			// The queue is copied and cleared before any request is sent, so lookups queued during
			// the replay go to a fresh list.
			var queries = pendingQueries.ToArray();
			pendingQueries.Clear();

			for(int i = 0, n = queries.Length; i < n; ++i)
			{
				var query = queries[i];

				GetString(db, query.lsKey, query.callback);				
			}
		}
#endregion
	}
}
