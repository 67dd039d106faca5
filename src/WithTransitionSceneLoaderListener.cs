/*
 * Relays the five events of a WithTransitionSceneLoader asset through this object's own
 * UnityEvents, so scene objects can react to each loading step. It subscribes while enabled and
 * unsubscribes when disabled, and the loader can be swapped at runtime.
 */
using UnityEngine;

public class WithTransitionSceneLoaderListener : MonoBehaviour
{
	[Header("Target")]
	[SerializeField] WithTransitionSceneLoader loader;
	/// <summary>
	/// The loader that currently holds this object's listeners; while Loader is being replaced it
	/// still points at the old asset, so StopListening detaches from the right one.
	/// </summary>
	WithTransitionSceneLoader registeredLoader;
	public WithTransitionSceneLoader Loader
	{
		get { return loader; }
		set
		{
			// The same reference needs no work; while inactive, a new loader is only stored and
			// gets subscribed in OnEnable.
			if (value == loader) { return; }
			loader = value;
			if (isActiveAndEnabled)
			{
				StartListening();
			}
		}
	}


	[Header("Events")]
	public StringEvent onPrepareToLoadScene = new StringEvent();
	public StringEvent onTransitionSceneLoaded = new StringEvent();
	public StringEvent onStartLoadingScene = new StringEvent();
	public FloatEvent onLoadSceneProgress = new FloatEvent();
	public StringEvent onSceneLoaded = new StringEvent();


	void OnValidate()
	{

	}

	void OnEnable()
	{
		StartListening();
	}

	void OnDisable()
	{
		StopListening();
	}

	void StartListening()
	{
		// Unsubscribing first keeps a repeated call from adding the handlers twice.
		StopListening();
		if (loader != null)
		{
			loader.onPrepareToLoadScene.AddListener(OnPrepareToLoadScene);
			loader.onTransitionSceneLoaded.AddListener(OnTransitionSceneLoaded);
			loader.onStartLoadingScene.AddListener(OnStartLoadingScene);
			loader.onLoadSceneProgress.AddListener(OnLoadSceneProgress);
			loader.onSceneLoaded.AddListener(OnSceneLoaded);
			registeredLoader = loader;
		}
	}

	void StopListening()
	{
		if (registeredLoader != null)
		{
			registeredLoader.onPrepareToLoadScene.RemoveListener(OnPrepareToLoadScene);
			registeredLoader.onTransitionSceneLoaded.RemoveListener(OnTransitionSceneLoaded);
			registeredLoader.onStartLoadingScene.RemoveListener(OnStartLoadingScene);
			registeredLoader.onLoadSceneProgress.RemoveListener(OnLoadSceneProgress);
			registeredLoader.onSceneLoaded.RemoveListener(OnSceneLoaded);
			registeredLoader = null;
		}
	}

	public void OnPrepareToLoadScene(string scene) { onPrepareToLoadScene.Invoke(scene); }
	public void OnTransitionSceneLoaded(string transitionScene) { onTransitionSceneLoaded.Invoke(transitionScene); }
	public void OnStartLoadingScene(string scene) { onStartLoadingScene.Invoke(scene); }
	public void OnLoadSceneProgress(float progress) { onLoadSceneProgress.Invoke(progress); }
	public void OnSceneLoaded(string scene) { onSceneLoaded.Invoke(scene); }
}
