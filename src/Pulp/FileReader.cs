/*
 * Reads a file's bytes and hands them to a UnityEvent, resolving the path against one of Unity's
 * Application folders picked by the root setting. Read starts a coroutine; a combined path holding
 * a URL scheme is fetched with UnityWebRequest, any other is read from disk at once, and then
 * either onRead receives the bytes or onError fires. The parameterless SetRootTo methods set the
 * root in a form that UnityEvents wired in the Inspector can call.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Pulp
{
    public class FileReader : MonoBehaviour
    {
        // -- Types

        public enum RootType
        {
            /// <summary>
            /// None resolves to an empty root, and Path.Combine then returns path unchanged, so it
            /// is used as given.
            /// </summary>
            None = -1,
            Data = 0,
            PersistentData = 1,
            StreamingAssets = 2,
            TemporaryCache = 3,
        }

        // -- Fields

        [Header("Parameters")]
        [SerializeField] private RootType root;
        [SerializeField] private string path = "file.txt";

        [Header("Events")]
        public ByteArrayEvent onRead = new ByteArrayEvent();
        public UnityEvent onError = new UnityEvent();

        // -- Properties

        public RootType Root {
            get { return root; }
            set { root = value; }
        }

        public string Path {
            get { return path; }
            set { path = value; }
        }

        // -- Methods

        public void SetRootToNone()
        {
            Root = RootType.None;
        }

        public void SetRootToData()
        {
            Root = RootType.Data;
        }

        public void SetRootToPersistentData()
        {
            Root = RootType.PersistentData;
        }

        public void SetRootToStreamingAssets()
        {
            Root = RootType.StreamingAssets;
        }

        public void SetRootToTemporaryCache()
        {
            Root = RootType.TemporaryCache;
        }

        /// <summary>
        /// Read file contents.
        /// </summary>
        public void Read()
        {
            // Don't run when component is destroyed or disabled
            if (this != null && isActiveAndEnabled) {
                // The coroutine belongs to this component, so it stops if the GameObject is
                // deactivated or destroyed while a request is pending.
                StartCoroutine(DoRead());
            }
        }

        private IEnumerator DoRead()
        {
            string absolutePath = System.IO.Path.Combine(GetRootString(root), path);

            // Some Application paths are URLs on some platforms, such as streamingAssetsPath on
            // Android, so any scheme separator sends the read through a web request instead of the
            // File API.
            if (absolutePath.Contains("://")) {
                UnityWebRequest request = UnityWebRequest.Get(absolutePath);
                yield return request.Send();

                if (request.isNetworkError || request.isHttpError) {
                    Debug.LogErrorFormat("[{0}] Unable to read '{1}' ({2} {3})", GetType().Name, absolutePath, request.responseCode, request.error);
                    onError.Invoke();
                } else {
                    onRead.Invoke(request.downloadHandler.data);
                }
            } else {
                // A missing file fires onError with nothing logged, unlike the web branch.
                byte[] bytes = File.Exists(absolutePath) ? File.ReadAllBytes(absolutePath) : null;
                if (bytes != null) {
                    onRead.Invoke(bytes);
                } else {
                    onError.Invoke();
                }
            }
        }

        /// <summary>
        /// None and any value not listed give an empty string, which Path.Combine ignores.
        /// </summary>
        private string GetRootString(RootType root)
        {
            switch (root) {
                case RootType.Data:
                    return Application.dataPath;
                case RootType.PersistentData:
                    return Application.persistentDataPath;
                case RootType.StreamingAssets:
                    return Application.streamingAssetsPath;
                case RootType.TemporaryCache:
                    return Application.temporaryCachePath;
                default:
                    return string.Empty;
            }
        }
    }
}
