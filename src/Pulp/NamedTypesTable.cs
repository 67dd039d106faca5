/*
 * A ScriptableObject asset that maps names to Types in both directions, built from an
 * inspector-edited Entry array. When Unity deserializes the asset, OnAfterDeserialize rebuilds two
 * dictionaries from the array, and TryGetType and TryGetName read only those dictionaries. Entries
 * with an empty name or an unresolved type are skipped. On a duplicate name or type the first
 * entry keeps the mapping, and later ones are logged if logDuplicates is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Pulp
{
	[CreateAssetMenu(menuName = "PulpBundle/NamedItemsTables/NamedTypesTable")]
	public class NamedTypesTable : TypeNamesProvider, ISerializationCallbackReceiver
	{
		/*===================================================
		================      Debug      ================
		===================================================*/
		[Header("Debug")]

		[SerializeField]
		private bool refreshInEditMode = true;

		/// <summary>
		/// Gates the error logs written by RefreshMap for duplicate names and types.
		/// </summary>
		[SerializeField]
		private bool logDuplicates = true;


		/*===================================================
		================      Table      ================
		===================================================*/
		[Header("Table")]

		[SerializeField]
		private Entry[] types = new Entry[0];


		/*===================================================
		================       Entry       ================
		===================================================*/
		[Serializable]
		public struct Entry
		{
			/// <summary>
			/// Unity's DelayedAttribute makes the inspector commit the name only on Enter or loss
			/// of focus, not on each keystroke.
			/// </summary>
			[DelayedAttribute]
			public string name;
			/// <summary>
			/// RefreshMap reads its Type property and skips the entry when that is null.
			/// </summary>
			public SerializableType type;
		}


		/*===================================================
		================     Datamembers     ================
		===================================================*/
		private Dictionary<string, Type> nameToType = new Dictionary<string, Type>();
		/// <summary>
		/// Both maps exist only at runtime, since Unity does not serialize Dictionary fields; they
		/// are filled by RefreshMap.
		/// </summary>
		private Dictionary<Type, string> typeToName = new Dictionary<Type, string>();


		/*===================================================
		================       Methods       ================
		===================================================*/
		public NamedTypesTable()
		{
			// pass
		}

		public override bool TryGetType(string name, out Type type)
		{
			// The lookup uses the dictionary's default string comparer, so matching is exact and
			// case-sensitive.
			return nameToType.TryGetValue(name, out type);
		}

		public override bool TryGetName(Type type, out string name)
		{
			return typeToName.TryGetValue(type, out name);
		}

		public void Sort(Comparison<Entry> comparison)
		{
			// Reorders the array only, without rebuilding the maps; because the first entry wins,
			// the new order decides duplicates at the next refresh.
			Array.Sort(types, comparison);
		}


		/*===================================================
		================ Serialization Callbacks  ================
		===================================================*/
		void OnValidate()
		{
		}

		public void OnAfterDeserialize()
		{
			// Runs after Unity has loaded the serialized array, so the maps match the stored
			// entries.
			RefreshMap();
		}

		public void OnBeforeSerialize()
		{
			// pass
		}


		/*===================================================
		================   Refresh stuff   ================
		===================================================*/
		private void RefreshMap()
		{
			// The maps are cleared first so entries removed from the array do not linger.
			nameToType.Clear();
			typeToName.Clear();

			Type type;
			string name;
			int count = types != null ? types.Length : 0;
			for(int i = 0; i < count; ++i)
			{
				name = types[i].name;

				if(string.IsNullOrEmpty(name))
					continue;

				type = types[i].type.Type;

				if(type == null)
					continue;

				Type registeredType;
				// The name and type checks are independent: entries ("a", int) then ("a", float)
				// give nameToType a→int, and typeToName both int→a and float→a.
				if(nameToType.TryGetValue(name, out registeredType))
				{
					if(logDuplicates)
						Debug.LogErrorFormat("[{0}] Cannot register '{1}' => '{2}' because name '{1}' is already associated to type '{3}'", GetType().Name, name, type.AssemblyQualifiedName, registeredType.AssemblyQualifiedName);
				}
				else
				{
					nameToType.Add(name, type);
				}

				string registeredName;
				if(typeToName.TryGetValue(type, out registeredName))
				{
					if(logDuplicates)
						Debug.LogErrorFormat("[{0}] Cannot register '{1}' => '{2}' because name '{1}' is already associated to type '{3}'", GetType().Name, type.AssemblyQualifiedName, name, registeredName);
				}
				else
				{
					typeToName.Add(type, name);
				}
			}
		}
	}
}
