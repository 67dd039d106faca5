/*
 * Entity storage that delegates get, set, remove and enumeration to a WeakDictionary keyed by
 * object. InternalSet always reports success.
 */
using System.Collections.Generic;

namespace Pulp
{
    public class WeakDictionaryDatabaseEntityStorage : DataBaseEntityStorage
    {
        private WeakDictionary<object, object> data = new WeakDictionary<object, object>();

        protected override bool InternalRemove(object key)
        {
            return data.Remove(key);
        }

        protected override bool InternalSet(object key, object value)
        {
            data.Set(key, value);
            return true;
        }

        public override bool TryGet(object key, out object value)
        {
            return data.TryGet(key, out value);
        }

        public override IEnumerator<KeyValuePair<object, object>> GetEnumerator()
        {
            return data.GetEnumerator();
        }
    }
}
