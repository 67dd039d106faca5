using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script used to perform asynchronous file dowload from ressource folder or Streaming Assets.
/// </summary>
public class TextFileDownloader : MonoBehaviour
{
        #region Public fields

        /// <summary>
        /// Called when the text file is dowloaded successfully.
        /// </summary>
        public StringEvent onSuccess = new StringEvent();

        /// <summary>
        /// Called when an error occured.
        /// </summary>
        public StringEvent onError = new StringEvent();

        #endregion

        #region Public methods

        /// <summary>
        /// Begin coroutine <see cref="DownloadCoroutine(string)"/>.
        /// </summary>
        /// <param name="url">The url.</param>
        public void Download(Url url)
        {
            // Url is a ScriptableObject; a null reference throws here.
            Download(url.value);
        }

        /// <summary>
        /// Begin coroutine <see cref="DownloadCoroutine(string)"/>.
        /// </summary>
        /// <param name="url">The url.</param>
        public void Download(string url)
        {
            // Runs on this component, so disabling or destroying it stops the download without any
            // event.
            StartCoroutine(DownloadCoroutine(url));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Coroutine that download a text file from Ressource folder or Streaming Assets.
        /// </summary>
        /// <param name="url">The url of the file to download</param>
        /// <returns></returns>
        private IEnumerator DownloadCoroutine(string url)
        {
            // Works for http, file and jar paths, which is how StreamingAssets can be read on
            // every platform.
            WWW www = new WWW(url);

            yield return www;

            // Only a non-null error counts as failure; an HTTP error page with no www error
            // reaches onSuccess.
            if (www.error == null)
            {
                onSuccess.Invoke(www.text);
            }
            else
            {
                Debug.LogError(@"Failed to download '" + url + "' : " + www.error);
                // Listeners receive only the error text, not the url.
                onError.Invoke(www.error);
            }
        }

        #endregion
}
