/*
 * Builds the reply of a token request by reading its response text as JSON into a
 * LaravelTokenModel.
 */
using UnityEngine;

namespace Pulp.Laravel
{
    public class LaravelTokenRequest : WebRequest<LaravelTokenModel>
    {
        protected override LaravelTokenModel CreateResponse()
        {
            return JsonUtility.FromJson<LaravelTokenModel>(ResponseString);
        }
    }
}
