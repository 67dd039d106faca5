/*
 * Immutable record of a failed request: the entity type, the key asked for, and an error string
 * such as COLLECTION_NOT_FOUND from DataBase.
 */
using System;

namespace Pulp
{
	public class DataBaseRequestError : IDataBaseRequestError
	{
		private Type entityType;

		private object key;

		private string error;

		public DataBaseRequestError(Type entityType, object key, string error)
		{
			this.entityType = entityType;
			this.key = key;
			this.error = error;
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

		public string Error
		{
			get
			{
				return this.error;
			}
		}
	}
}
