/*
 * Copies a WebRequest's response code and error message into a serializable struct that converts
 * to JSON through JsonUtility.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    [Serializable]
    public struct WebRequestError
    {
        public int responseCode;
        public string error;

        public WebRequestError(WebRequest request)
        {
            // The long response code is narrowed to int; the -1 default survives the cast
            // unchanged.
            this.responseCode = (int)request.ResponseCode;
            this.error = request.Error;
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        public override string ToString()
        {
            return ToJson();
        }
    }

    [Serializable]
    public class WebRequestErrorEvent : UnityEvent<WebRequestError>
    {
    }
}
