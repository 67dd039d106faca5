/*
 * Wraps another localization provider with a DataBase cache. A lookup is answered from the
 * database when it already holds that key and language. Otherwise the wrapped provider is asked,
 * and any successful answer is written back to the database as JSON before the caller receives it.
 */
using System;
using UnityEngine;

namespace Pulp
{
	public class DatabaseCachingLocalizationProviderDelegate : LocalizationProvider
	{
		[Header("Encapsulated Localization Provider")]
		[SerializeField] private LocalizationProvider sourceProvider;
		[Header("DataBase (Set 'None' to use the default one)")]
		[SerializeField] private DataBase dataBase;
		
#region LocalizationProvider

		public override void Init(LocalizationConfig config)
		{
			sourceProvider.Init(config);
		}
		
		public override void GetString(string key, string lang, Action<bool, string> callback)
		{
			// The serialized field wins, and DataBase.Default is used only when it is unset; with
			// no database at all, every lookup goes to the source provider.
			var db = dataBase ?? DataBase.Default;
			var lsKey = new LocalizedStringKey(key, lang);

			LocalizedString result;
			
			if(db != null && db.TryGetImmediate(lsKey, out result))
			{
				callback.Invoke(true, result.Value);
			}
			else
			{
				sourceProvider.GetString(key, lang, (bool success, string value) => 
				{
					HandleResult(db, lsKey, success, value, callback);
				});
			}
		}
#endregion

		void HandleResult(DataBase db, LocalizedStringKey lsKey, bool success, string value, Action<bool, string> callback)
		{
			if(success && db != null)
			{
				var tLocalizedString = typeof(LocalizedString);
				var localizedStringKey = JsonUtility.ToJson(lsKey);
				var localizedStringValue = JsonUtility.ToJson(new LocalizedString(lsKey.Key, lsKey.Lang, value));


				db.TryUpdateFromJson(tLocalizedString, localizedStringKey, localizedStringValue);
			}

			callback.Invoke(success, value);
		}
	}
}
