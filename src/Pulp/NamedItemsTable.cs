/*
 * Maps names to items through two structures: the serialized list of entries, which Unity saves
 * and the inspector edits, and a runtime dictionary rebuilt from it after each deserialization.
 * Lookups go through the dictionary and the mutators update both. Enumeration, Count and sorting
 * work on the list, which can still hold duplicate names or entries that the dictionary skipped.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace Pulp
{
    [CreateAssetMenu(menuName = "PulpBundle/NamedTypesTable")]
    public abstract class NamedItemsTable<ITEM, ENTRY> : NamedItemsTableBase, ISerializationCallbackReceiver, IEnumerable<KeyValuePair<string, ITEM>>
        where ENTRY : NamedItemsTableEntry<ITEM>, new()
    {
        [Header("Debug")]
        [SerializeField] bool refreshInEditMode = true;
        [SerializeField] bool logDuplicates = true;

        [Header("Table")]
        [SerializeField] List<ENTRY> items = new List<ENTRY>();

        /// <summary>
        /// Unity does not serialize a Dictionary, so this is filled only by RefreshMap and the
        /// mutators.
        /// </summary>
        Dictionary<string, ITEM> map = new Dictionary<string, ITEM>();

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public IEnumerator<KeyValuePair<string, ITEM>> GetEnumerator()
        {
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                yield return items[i].ToKeyValuePair();
            }
        }

        /// <summary>
        /// Counts list entries, which can exceed the number of names the dictionary holds.
        /// </summary>
        public int Count { get { return items.Count; } }

        public ITEM this[ string name ]
        {
            // A missing name throws KeyNotFoundException from the dictionary; TryGetItem avoids
            // that.
            get { return map[name]; }
            set
            {
                bool keyExists = map.ContainsKey(name);

                map[name] = value;

                if ( keyExists == false )
                {
                    AddEntry(name, value);
                }
                else
                {
                    // Every list entry with this name is updated, so duplicates in the list stay
                    // consistent with the dictionary.
                    items.ForEach(i =>
                    {
                        if ( i.name == name )
                        {
                            i.item = value;
                        }
                    });
                }
            }
        }

        public Dictionary<string, ITEM> ToDictionary()
        {
            return new Dictionary<string, ITEM>(map);
        }

        public bool TryGetItem( string name, out ITEM type )
        {
            return map.TryGetValue(name, out type);
        }

        public void Sort( Comparison<ENTRY> comparison )
        {
            items.Sort(comparison);
        }

        public override void SortByNames()
        {
            Sort((e1, e2) =>
            {
                // Ignores case; only list order changes, lookups are unaffected.
                return string.Compare(e1.name, e2.name, true);
            });
        }

        public bool Add( string name, ITEM item )
        {
            if ( map.ContainsKey(name) )
            {
                // An existing name is left untouched; the indexer is the way to overwrite it.
                return false;
            }
            else
            {
                map.Add(name, item);
                AddEntry(name, item);
                return true;
            }
        }

        public int Add( IEnumerable<KeyValuePair<string, ITEM>> entries )
        {
            int countBefore = map.Count;

            foreach ( KeyValuePair<string, ITEM> entry in entries )
            {
                Add(entry.Key, entry.Value);
            }

            // Returns how many new names were added; a name repeated in the input or already
            // present adds nothing, e.g. {a, b, a} into a table holding b returns 1.
            return map.Count - countBefore;
        }

        public bool Remove( string name )
        {
            if ( map.Remove(name) )
            {
                // Removes every list entry with the name, duplicates included.
                items.RemoveAll(item => item.name == name);
                return true;
            }
            else
            {
                return false;
            }
        }

        public int Remove( IEnumerable<string> names )
        {
            int countBefore = map.Count;

            foreach ( string name in names )
            {
                Remove(name);
            }

            return countBefore - map.Count;
        }

        public void Clear()
        {
            map.Clear();
            items.Clear();
        }

        void OnValidate()
        {

        }

        public void OnAfterDeserialize()
        {
            // Rebuilds the lookup each time Unity loads or reloads the serialized list.
            RefreshMap();
        }

        public void OnBeforeSerialize()
        {

        }

        void AddEntry( string name, ITEM item )
        {
            ENTRY entry = new ENTRY();
            entry.name = name;
            entry.item = item;
            items.Add(entry);
        }

        void RefreshMap()
        {
            map.Clear();

            int itemsCount = items != null ? items.Count : 0;

            for ( int i = 0; i < itemsCount; i++ )
            {
                string name = items[i].name;

                if ( string.IsNullOrEmpty(name) )
                    continue;

                ITEM item = items[i].item;

                // For value item types such as float this comparison is always false, so only
                // reference items can be skipped.
                if ( item == null )
                    continue;

                // The first entry for a name wins; later duplicates stay in the list but not in
                // the lookup.
                if ( map.TryGetValue(name, out ITEM existedValue) == false )
                {
                    map.Add(name, item);
                }
                else
                {
                    if ( logDuplicates )
                        Debug.LogErrorFormat("[{0}] Cannot register '{1}' => '{2}' because name '{1}' is already associated to item '{3}'", GetType().Name, name, item, existedValue);
                }
            }
        }


    }
}
