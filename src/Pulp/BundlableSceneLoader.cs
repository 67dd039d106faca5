/*
 * Loads a scene through the inherited TryLoadScene. If that fails, it downloads the asset bundle
 * named by bundleName through the shared AssetBundlesQueue and tries again. The download priority
 * comes from the AssetBundlePriorityProvider whose id is in priorityProviderId, queried with this
 * component as the source. A missing setting or a failed download ends the load with an error
 * message, which is also logged. After a successful load, the shaders of the scene's root objects
 * are applied again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Pulp
{
    /// <summary> Loads another scene additively and integrate it with SceneLoader and SceneGroup system. </summary>
    public class BundlableSceneLoader : SceneLoader
    {
        [Header("Bundle")]
        [AssetBundleName(true)]
        public string bundleName;

        /// <summary>
        /// Must match a provider returned by GetById. An empty id is treated like an unknown one
        /// and fails the load.
        /// </summary>
        public string priorityProviderId;

        protected override IEnumerator Load(ProcessResult result)
        {
            //============================================//
            //======= TRY TO LOAD SCENE FROM LOCAL =======//
            //============================================//

            IEnumerator tryLoadScene = TryLoadScene(result);
            while (tryLoadScene.MoveNext()) yield return tryLoadScene.Current;

            //============================================//
            //= LOCAL LOAD FAILED, TRY DOWNLOADING SCENE =//
            //============================================//

            if (!result.success)
            {
                //--- INVALID BUNDLE NAME ----------//

                if (string.IsNullOrEmpty(bundleName))
                {
                    result.success = false;
                    result.errorMessage = "Missing bundle name";
                    Debug.LogError("[" + GetType().Name + "] " + result.errorMessage);
                    yield break;
                }

                //----- DOWNLOAD BUNDLE ----//

                AssetBundlePriorityProvider priorityProvider =
                    string.IsNullOrEmpty(priorityProviderId) ? null : AssetBundlePriorityProvider.GetById(priorityProviderId);
                if (priorityProvider == null)
                {
                    result.success = false;
                    result.errorMessage = "Cannot find priority-provider '" + priorityProviderId + "'";
                    Debug.LogError("[" + GetType().Name + "] " + result.errorMessage);
                    yield break;
                }

                // Passing this component lets a provider locate it in the scene, as the
                // distance-based provider does to find its open-world node.
                AssetBundlePriorityProvider.Params priorityParams = new AssetBundlePriorityProvider.Params(
                    this,
                    bundleName,
                    typeof(AssetBundle));

                AssetBundle bundle = null;
                // Set by the queue callback; the coroutine polls it once per frame.
                bool loading = true;

                // The priority is passed as a function, so the queue gets the value by calling it
                // rather than receiving a fixed number. Only the first bundle in the callback's
                // array is kept.
                AssetBundlesQueue.Instance.Add<AssetBundle>(
                    bundleName,
                    () => priorityProvider.GetPriority(priorityParams),
                    b =>
                        {
                            bundle = b[0];
                            loading = false;
                        }
                    );

                while (loading) yield return null;

                //--- FAILED TO DOWNLOAD BUNDLE ---------//

                if (bundle == null)
                {
                    // Reached when the callback delivered a null bundle. On success, the second
                    // TryLoadScene reuses the same result, so its outcome replaces the first
                    // failure.
                    result.success = false;
                    result.errorMessage = "Failed to download bundle '" + bundleName + "'";
                    Debug.LogError("[" + GetType().Name + "] " + result.errorMessage);
                    yield break;
                }

                //----- RETRY LOAD SCENE ---------//

                tryLoadScene = TryLoadScene(result);
                while (tryLoadScene.MoveNext()) yield return tryLoadScene.Current;
            }

            //============================================//
            //=== SUCCEEDED LOADING, WE MAY HAVE BEEN ====//
            //== IN BACKGROUND, REAPPLY SHADERS FOR VR ===//
            //============================================//

            if (result.success)
                ShadersUtils.ReapplyInChildren(SceneManager.GetSceneByName(sceneName).GetRootGameObjects());
        }
    }
}
