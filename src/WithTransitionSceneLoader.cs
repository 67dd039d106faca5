using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

[CreateAssetMenu]
public class WithTransitionSceneLoader : ScriptableObject
{
	public bool loadAsync = true;
	public bool unloadUnusedAssets = true;

	[Header("Parameters")]
	public string transitionScene;
	string sceneToLoad;
	bool suspended;

	GameObjectStatusTrigger loader;

	[Header("Events")]
	public StringEvent onPrepareToLoadScene = new StringEvent();
	public StringEvent onTransitionSceneLoaded = new StringEvent();
	public StringEvent onStartLoadingScene = new StringEvent();
	public FloatEvent onLoadSceneProgress = new FloatEvent();
	public StringEvent onSceneLoaded = new StringEvent();


	public string SceneToLoad { get { return sceneToLoad; } set { sceneToLoad = value; } }
	public bool Suspended { get { return suspended; } }

	public void Suspend() { suspended = true; }

	public void Resume() { suspended = false; }

	/// <summary>
	/// Loads the named scene with transition scene as a intermidiate step
	/// Uses the properties filled in the inspector to know wether to use async loading or not
	/// Creats a gameobject with a callback when it is destroyed
	/// 
	/// It is important to call suspend & resume in a balance as otherwise the loading process may be disabled.
	///  
	/// </summary>
	public void LoadScene(string name)
	{
		DestroyLoader();

		sceneToLoad = name;
		suspended = false;

		// I create a game object that continues loading even when the scene where the call is made is destroyed to load the scene
		loader = new GameObject("SceneLoader : " + name).AddComponent<GameObjectStatusTrigger>();
		// important, so the loader is not destroyed when loading a scene
		DontDestroyOnLoad(loader.gameObject);
		// the loader object callback will be called when the loader object is destroyed
		loader.onDisable.AddListener(DestroyLoader);

		loader.StartCoroutine(LoadSceneAndDestroyLoader());
	}

	void DestroyLoader()
	{
		// ReferenceEquals sees a loader whose object Unity has already destroyed, so the listener
		// is still removed; the == null check then skips a second Destroy.
		if (!ReferenceEquals(loader, null))
		{
			loader.onDisable.RemoveListener(DestroyLoader);
			if (loader != null) { Destroy(loader.gameObject); }
		}
		loader = null;
	}

	/// <summary>
	/// Runs on the loader's own object, which survives the scene change, so cleanup still happens
	/// after the scene that started the load is gone.
	/// </summary>
	IEnumerator LoadSceneAndDestroyLoader()
	{
		yield return loader.StartCoroutine(LoadSceneCoroutine());
		// It is important to call DesttoyLoader, as once it finish loading a scene it should be destroyed
		DestroyLoader();
	}

	/// <summary>
	/// Each WaitWhile lets a listener call Suspend in a callback to hold the sequence, for example
	/// for a fade, until Resume is called.
	/// </summary>
	IEnumerator LoadSceneCoroutine()
	{
		// 1) Wait until we are not suspend
		yield return new WaitWhile(() => Suspended);
		onPrepareToLoadScene.Invoke(sceneToLoad);

		// 2) Wait until not suspended anymore
		yield return new WaitWhile(() => Suspended);
		// 3) Load transition scene (in Single mode at the moment)
		if (!String.IsNullOrEmpty(transitionScene))
		{
			// Loads in Single mode, so every scene open so far is unloaded before the target scene
			// loads.
			SceneManager.LoadScene(transitionScene);
			onTransitionSceneLoaded.Invoke(transitionScene);

			// 4) Wait until not suspended anymore
			yield return new WaitWhile(() => Suspended);
		}

		// 5) UnloadUnusedAssets
		if (unloadUnusedAssets)
		{
			// Runs after the transition scene has replaced the old scenes, so their assets can now
			// be released.
			yield return Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		// 6) Wait until not suspended anymore
		yield return new WaitWhile(() => suspended);

		// 7 Test to cancel loading
		if (String.IsNullOrEmpty(sceneToLoad)) { yield break; }

		onStartLoadingScene.Invoke(sceneToLoad);

		if (loadAsync)
		{
			AsyncOperation loading = SceneManager.LoadSceneAsync(sceneToLoad);
			// Async progress is reported once per frame, and the last value before isDone may be
			// below 1.
			while (!loading.isDone)
			{
				onLoadSceneProgress.Invoke(loading.progress);
				yield return null;
			}
		}
		else
		{
			SceneManager.LoadScene(sceneToLoad);
		}
		onSceneLoaded.Invoke(sceneToLoad);

		// Cleared so that a later empty check sees no pending scene.
		sceneToLoad = null;
	}
}
