/*
 * Entity storage backed by an ordinary Dictionary keyed by object. Keys match by their Equals and
 * GetHashCode, and stored entities stay referenced until they are removed.
 */
using System.Collections.Generic;

namespace Pulp
{
    public class DictionaryDatabaseEntityStorage : DataBaseEntityStorage
    {
        private Dictionary<object, object> data = new Dictionary<object, object>();

        protected override bool InternalRemove(object key)
        {
            return data.Remove(key);
        }

        /// <summary>
        /// Adds a new entry or replaces an existing one, and always reports success. A null key
        /// throws from the dictionary.
        /// </summary>
        protected override bool InternalSet(object key, object value)
        {
            if (data.ContainsKey(key))
            {
                data[key] = value;
            }
            else
            {
                data.Add(key, value);
            }
            return true;
        }

        public override bool TryGet(object key, out object value)
        {
            return data.TryGetValue(key, out value);
        }

        public override IEnumerator<KeyValuePair<object, object>> GetEnumerator()
        {
            return data.GetEnumerator();
        }
    }
}
