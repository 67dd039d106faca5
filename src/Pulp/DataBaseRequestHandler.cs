/*
 * Adapts a pair of success and error delegates to IDataBaseRequestHandler; either delegate may be
 * null, in which case that outcome is silently ignored.
 */
namespace Pulp
{
	public class DataBaseRequestHandler : IDataBaseRequestHandler
	{
		private DataBaseRequestSuccessHandler onSuccess;

		private DataBaseRequestErrorHandler onError;

		public DataBaseRequestHandler(DataBaseRequestSuccessHandler onSuccess, DataBaseRequestErrorHandler onError)
		{
			this.onSuccess = onSuccess;
			this.onError = onError;
		}

		public void OnSuccess(IDataBaseRequestResult result)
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
