using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : ContentLoader {

	[Header("Parameters")]
	[SceneName(true)]
	public string sceneName;
	public bool loadAsync = true;
	/// <summary>
	/// Scene loadmode
	/// </summary>
	public LoadSceneMode loadSceneMode = LoadSceneMode.Additive;

	/// <summary>
	/// Maps a scene name to the last loader that started loading it; entries are set on load and
	/// never removed here, so a later loader of the same scene overwrites the earlier one.
	/// </summary>
	protected static Dictionary<string, SceneLoader> sLoadedBy = new Dictionary<string, SceneLoader>();

	/// <summary>
	/// Find the ContentLoader which owns the scene with the given name.
	/// Returns null if none.
	/// </summary>
	public static SceneLoader GetLoaderForScene(string sceneName) {
		SceneLoader loader;
		return sLoadedBy.TryGetValue(sceneName, out loader) ? loader : null;
	}
	
	protected override IEnumerator Load(ProcessResult result) {
		return TryLoadScene(result);
	}

	protected override IEnumerator Unload(ProcessResult result) {
		// Unload reports success at once and does not wait for the scene to actually go away.
		SceneManager.UnloadScene(sceneName);
		result.success = true;
		yield break;
	}

	protected IEnumerator TryLoadScene(ProcessResult result) {
		// If the scene seems already loaded, abort
		Scene scene = SceneManager.GetSceneByName(sceneName);
		// An already loaded scene still counts as a successful load, but the loader is not
		// recorded as its owner.
		if (scene.IsValid() && scene.isLoaded) {
			Debug.LogWarning("[" + GetType().Name + "] Scene '" + sceneName + "' was already loaded");
		} else {
			// Remember that we are load the scene (2 loaders for the same scene isnt a problem)
			// It is typically used to let other modules to use the scene bundle (even if the scenes isnt loaded yet)
			sLoadedBy[sceneName] = this;

			// Load the scene asynchronously
			if (loadAsync) {

				// Load scene
				AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);

				// Check operation
				if (operation == null) {
					// LoadSceneAsync returns null when the scene is not in the build settings, so
					// this is reported as a load error.
					result.success = false;
					result.errorMessage = "[" + GetType().Name + "] Cannot find scene : " + sceneName;
					yield break;
				}

				// Update progress
				while (!operation.isDone) {
					// Progress is reported each frame until isDone; the final value of 1 may never
					// be reported because the loop exits first.
					onLoadProgress.Invoke(operation.progress);
					yield return null;
				}

			} else {

				// Load scene
				SceneManager.LoadScene(sceneName, loadSceneMode);

				// Wait a frame for the scene to get loaded
				yield return null;

				// If the scene load has failed, stop
				// Wait another frame for the seen to be ready
				yield return null;
				
				// The synchronous load only takes effect at the end of the frame, so validity is
				// checked after two yields.
				scene = SceneManager.GetSceneByName(sceneName);
				if (!scene.IsValid() || !scene.isLoaded) {
					result.success = false;
					result.errorMessage = "[" + GetType().Name + "] Cannot find scene : " + sceneName;
					yield break;
				}
			}
		}

		// Done
		result.success = true;
	}

}
