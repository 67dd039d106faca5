/*
 * Immutable result of a successful request, holding the entity type, the requested key and the
 * found value as object; DataBaseEntityCollection builds one per answered key.
 */
using System;

namespace Pulp
{
	public class DataBaseRequestResult : IDataBaseRequestResult
	{
		private Type entityType;

		private object key;

		private object value;

		public DataBaseRequestResult(Type entityType, object key, object value)
		{
			this.entityType = entityType;
			this.key = key;
			this.value = value;
		}

		public Type EntityType
		{
			get
			{
				return this.entityType;
			}
		}

		public object Key
		{
			get
			{
				return this.key;
			}
		}

		public object Value
		{
			get
			{
				return this.value;
			}
		}
	}
}
