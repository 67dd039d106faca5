/*
 * A value pair of entity type and key that identifies one item in a batch. DataBaseMultiRequest
 * relies on its equality to drop duplicates and to match answers to requests.
 */
using System;

namespace Pulp
{
    public struct DataBaseItemRequest
    {
        public Type entityType;
        public object key;

        public DataBaseItemRequest(Type entityType, object key)
        {
            this.entityType = entityType;
            this.key = key;
        }

        /// <summary>
        /// Both overrides dereference entityType and key, so neither may be null.
        /// </summary>
        public override int GetHashCode()
        {
            return entityType.Name.GetHashCode() ^ key.ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DataBaseItemRequest))
            {
                return false;
            }
            var other = (DataBaseItemRequest)obj;
            return entityType.Equals(other.entityType) && key.Equals(other.key);
        }
    }
}
