/*
 * Opens a URL through Application.OpenURL, using either the serialized url or one passed to the
 * call.
 */
using UnityEngine;

namespace Pulp
{
    public class OpenUrlBehaviour : MonoBehaviour
    {
        [SerializeField]
        private string url = string.Empty;

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public void Execute()
        {
            Application.OpenURL(url);
        }

        /// <summary>
        /// The argument is used instead of the serialized field, which stays unchanged.
        /// </summary>
        public void Execute(string url)
        {
            Application.OpenURL(url);
        }
    }
}
