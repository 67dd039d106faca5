using System;
using UnityEngine;
using UnityEngine.Events;

	/// <summary>
	/// Serializable subclass so the event can be wired in the Inspector.
	/// </summary>
	[Serializable]
	public class RequestErrorInfoEvent : UnityEvent<RequestErrorInfo>
	{

	}

	/// <summary>
	/// Container representation of the request error.
	/// </summary>
	public class RequestErrorInfo
	{
		#region Private fields

		/// <summary>
		/// Reference to the request which caused error.
		/// </summary>
		public readonly BaseRequest request;

		/// <summary>
		/// Error message reported by the <see cref="WWW"/>
		/// </summary>
		public readonly string errorMessage;

	    /// <summary>
	    /// HTTP status code returned by the server.
	    /// </summary>
	    public readonly int status;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs the object representation of the request error. 
        /// </summary>
        /// <param name="request">Reference to the request which caused error.</param>
        /// <param name="status">HTTP status code returned by the server.</param>
        /// <param name="message">Error in the form of the error message.</param>
        public RequestErrorInfo(BaseRequest request, int status, string message)
        {
            // The request is kept so an error handler can inspect or retry it.
            this.request = request;
            // -1 means timeout or no parseable status; otherwise the code from the STATUS header.
            this.status = status;
            this.errorMessage = message;
        }
        #endregion
    }
