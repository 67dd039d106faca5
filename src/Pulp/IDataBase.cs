/*
 * Contracts for database requests: refresh timing, HTTP verbs, a serializable JSON item, result
 * and error shapes, callback delegates and handler interfaces. Each typed variant extends its
 * untyped one, so a typed result or handler can also be passed where the untyped form is expected.
 */
using System;

namespace Pulp
{
	public enum RefreshTime
	{
		Update,
		FixedUpdate,
		LateUpdate,
		Immediate
	}
	public interface IRefreshable
	{
		RefreshTime RefreshTime { get;  }
		void Refresh();
	}

	public enum HttpMethod
	{
		Get,
		Post,
		Put,
		Delete
	}

	[Serializable]
	public struct JsonSerializedDatabaseItem
	{
		public string type;
		public string key;
		public string value;
	}

	public interface IDataBaseRequestResult
	{
		Type EntityType { get; }
		object Key { get; }
		object Value { get; }
	}

	public interface IDataBaseRequestResult<T> : IDataBaseRequestResult  
	{ 
		/// <summary>
		/// Hides the inherited object Value with a typed one; callers that hold the base interface
		/// still get an untyped object.
		/// </summary>
		new T Value { get; }
	}

	public interface IDataBaseRequestError
	{
		Type EntityType { get; }
		object Key { get; }
		string Error { get; }
	}

	public delegate void DataBaseRequestSuccessHandler (IDataBaseRequestResult result);

	public delegate void DataBaseRequestSuccessHandler<T>(IDataBaseRequestResult<T> result);

	public delegate void DataBaseRequestErrorHandler(IDataBaseRequestError error);

	public interface IDataBaseRequestHandler
	{
		void OnSuccess(IDataBaseRequestResult result);
		void OnError(IDataBaseRequestError error);
	}
	/// <summary>
	/// Adds a typed OnSuccess overload; implementers must still supply the untyped one inherited
	/// from the base.
	/// </summary>
	public interface IDataBaseRequestHandler<VALUE> : IDataBaseRequestHandler
	{
		void OnSuccess(IDataBaseRequestResult<VALUE> result);
	}
}
