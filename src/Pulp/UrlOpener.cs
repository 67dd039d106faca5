/*
 * Opens a URL through Application.OpenURL, accepting a plain string, a CompositePath or a Url
 * asset.
 */
using UnityEngine;

namespace Pulp
{
    public class UrlOpener : MonoBehaviour
    {
        public void OpenInNewTab(string url)
        {
            Application.OpenURL(url);
        }

        /// <summary>
        /// Uses the string form produced by CompositePath.ToString.
        /// </summary>
        public void OpenInNewTab(CompositePath url)
        {
            OpenInNewTab(url.ToString());
        }

        public void OpenInNewTab(Url url)
        {
            OpenInNewTab(url.value);
        }
    }
}
