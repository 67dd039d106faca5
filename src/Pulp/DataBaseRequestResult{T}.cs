/*
 * Typed form of the request result: Value keeps its T type, while the explicit
 * IDataBaseRequestResult.Value returns it as object, boxing value types, so one instance serves
 * both typed and untyped handlers.
 */
using System;

namespace Pulp
{
	public class DataBaseRequestResult<T> : IDataBaseRequestResult<T>, IDataBaseRequestResult
	{
		private Type entityType;

		private object key;

		private T value;

		public DataBaseRequestResult(Type entityType, object key, T value)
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

		object IDataBaseRequestResult.Value
		{
			get
			{
				return this.Value;
			}
		}

		public T Value
		{
			get
			{
				return this.value;
			}
		}
	}
}
