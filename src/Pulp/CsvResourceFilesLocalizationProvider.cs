/*
 * Loads localization tables from CSV text assets under Resources and answers string lookups from
 * them. Init maps each configured language name to its id, then reads every listed file. The
 * header row names the language columns, which are resolved to ids and bound to per-language
 * dictionaries shared by all files. GetString looks up the language id and then the key, so it
 * finds nothing until Init has run.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Pulp
{
	public class CsvResourceFilesLocalizationProvider : LocalizationProvider
	{
		public string[] csvFiles = new string[] { "Localization" };
		
		Dictionary<string, Dictionary<string, string>> languageMaps = new Dictionary<string, Dictionary<string, string>>();

#region LocalizationProvider

		public override void Init(LocalizationConfig config)
		{
			var languagesNameToId = new Dictionary<string, string>();
			
			foreach(var l in config.languages)
			{
				// Dictionary.Add throws if two configured languages share a name.
				languagesNameToId.Add(l.name, l.id);
			}

			foreach(var csvFile in csvFiles)
			{
				var asset = Resources.Load<TextAsset>(csvFile);
				if(asset != null)
				{
					LoadCSV(asset, languagesNameToId);
				}
				else
				{
					Debug.LogError("Cannot find localization file : Resources/" + csvFile + ".csv", this);
				}
			}
		}	

		public override void GetString(string key, string lang, Action<bool, string> callback)
		{
			Dictionary<string, string> map;

			if(languageMaps.TryGetValue(lang, out map))
			{
				string result;
				if(map.TryGetValue(key, out result))
				{
					callback.Invoke(true, result);
				}				
				else
				{
					// On a miss the callback gets false with the key itself as the value.
					callback.Invoke(false, key);
				}
			}
			else
			{
				Debug.LogErrorFormat(this, "[{0}] Unknown language '{1}'", GetType().Name, lang);
			
				callback.Invoke(false, key);
			}
		}
#endregion

		bool LoadCSV(TextAsset asset, Dictionary<string, string> languagesNameToId)
		{
			var reader = new ByteReader(asset);
			var values = reader.ReadCSVLine();
			
			if(values.size < 2)
			{
				Debug.LogError("There must be at least two columns in a valid CSV file");

				return false;
			}

			if(!string.Equals(values[0], "KEY"))
			{
				Debug.LogError("Invalid localization CSV file. The first value is expected to be 'KEY', followed by language columns.\nInstead found '" + values[0] + "'" , asset );
				return false;
			}

			var columnCount = values.size;
			var lastColumnIndex = columnCount - 1;

			var columnIds = new string[columnCount];
			var columnMaps = new Dictionary<string, string>[columnCount];

			// Column 0 holds the keys, so only columns 1 and up are languages; an unknown name
			// leaves its slot null, and that column's cells are skipped later.
			for(int i = lastColumnIndex; i > 0; i--)
			{
				var languageColumnName = values[i];

				string id = null;
				Dictionary<string, string> languageMap = null;

				if(languagesNameToId.TryGetValue(languageColumnName, out id))
				{					
					// An existing map is reused, so several files can add keys to the same
					// language.
					if(!languageMaps.TryGetValue(id, out languageMap))
					{
						languageMaps.Add(id, languageMap = new Dictionary<string, string>());
					}
				}
				else
				{
					Debug.LogError("[Localization] Unknown language name '" + languageColumnName + "'", this);
				}
				
				columnIds[i] = id;
				columnMaps[i] = languageMap;
			}

			// ReadCSVLine returns null when no rows remain, which ends the loop.
			for(values = reader.ReadCSVLine(); values != null; values = reader.ReadCSVLine())
			{
				AddCSVLine(values, columnIds, columnMaps);
			}

			return true;
		}

		void AddCSVLine(BetterList<string> values, string[] columnIds, Dictionary<string, string>[] columnMaps)
		{
			if(values.size < 2)
			{
				return;
			}

			// Rows shorter than the header only fill the columns they have, and cells beyond the
			// header are ignored.
			var nbColumns = Mathf.Min(columnMaps.Length, values.Count);

			var key = values[0];

			for(int i = nbColumns - 1; i > 0; i--)
			{
				var valuesMap = columnMaps[i];
				if(valuesMap == null)
				{
					continue;
				}
				
				// The first value wins: a later duplicate, from this file or another, is warned
				// about and dropped.
				if(valuesMap.ContainsKey(key))
				{
					Debug.LogWarning("[Localization] Duplicated key '" + key + "' for language '" + columnIds[i] + "'");
				}
				else
				{
					valuesMap.Add(key, values[i]);
				}
			}
		}
	}
}
