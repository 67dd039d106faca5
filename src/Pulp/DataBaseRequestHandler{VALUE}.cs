/*
 * Typed counterpart of DataBaseRequestHandler that delivers results as
 * IDataBaseRequestResult<VALUE>; null delegates are ignored.
 */
namespace Pulp
{
	public class DataBaseRequestHandler<VALUE> : IDataBaseRequestHandler<VALUE>, IDataBaseRequestHandler
	{
		private DataBaseRequestSuccessHandler<VALUE> onSuccess;

		private DataBaseRequestErrorHandler onError;

		public DataBaseRequestHandler(DataBaseRequestSuccessHandler<VALUE> onSuccess, DataBaseRequestErrorHandler onError)
		{
			this.onSuccess = onSuccess;
			this.onError = onError;
		}

		void IDataBaseRequestHandler.OnSuccess(IDataBaseRequestResult result)
		{
			// Results already typed pass through; untyped ones are rewrapped with Value cast to
			// VALUE, which throws InvalidCastException for a wrong type and NullReferenceException
			// when a null Value meets a value-type VALUE.
			if (result is IDataBaseRequestResult<VALUE>)
			{
				this.OnSuccess((IDataBaseRequestResult<VALUE>)result);
			}
			else
			{
				this.OnSuccess(new DataBaseRequestResult<VALUE>(result.EntityType, result.Key, (VALUE)result.Value));
			}
		}

		public void OnSuccess(IDataBaseRequestResult<VALUE> result)
		{
			if (this.onSuccess != null)
			{
				this.onSuccess.Invoke(result);
			}
		}

		public void OnError(IDataBaseRequestError error)
		{
			if (this.onError != null)
			{
				this.onError.Invoke(error);
			}
		}
	}
}
