/*
 * Shows an AsyncTask's progress and caption on optional UI elements. It listens to the task's
 * onProgress and onCaptionChange events while enabled, and Refresh pulls the current values
 * directly so the display is correct straight away. Each UI reference may be left empty, and that
 * element is then skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AsyncTaskProgressBar : MonoBehaviour
{
	public Image fillImage;
	public Text progressText;
    public Text captionText;

	[SerializeField]
	private AsyncTask loader;
		

	public AsyncTask Loader
	{
		get
		{
			return loader;
		}
		
		// Moves the listeners from the old loader to the new one; this registers even when the
		// component is disabled, in which case OnDisable will not remove them until it is enabled
		// and disabled again.
		set
		{
			if(value != loader)
			{
				UnregisterListeners();
				
				loader = value;
				
				RegisterListeners();
			}
		}
	}
	
	
	void OnEnable()
	{
		RegisterListeners();
		
		// Registers before refreshing so the bar shows the loader's current state immediately, not
		// only after its next event.
		Refresh();
	}
	
	
	void OnDisable()
	{
		UnregisterListeners();
	}
	
	
	public void Refresh()
	{
		if(loader != null)
        {
            OnProgress(loader.Progress);
            OnCaptionChange(loader.Caption);
        }
        else
        {
            // With no loader the bar reads as empty and the caption is cleared.
            OnProgress(0f);
            OnCaptionChange(string.Empty);
        }
    }
	
	
	void RegisterListeners()
	{
        if(loader != null)
        {
		    loader.onProgress.AddListener(OnProgress);
            loader.onCaptionChange.AddListener(OnCaptionChange);
		}
	}
	
	
	void UnregisterListeners()
	{
		if(loader != null)
        {
            loader.onProgress.RemoveListener(OnProgress);
            loader.onCaptionChange.RemoveListener(OnCaptionChange);
		}
	}
	
	
	void OnProgress(float progress)
	{
		if(fillImage != null)
		{
			// fillAmount works on a 0 to 1 range, matching the progress value given to it.
			fillImage.fillAmount = progress;
		}

		if(progressText != null)
		{
			// The "P0" format multiplies by 100 and rounds to a whole percent in the current
			// culture, so 0.456 shows as about 46 percent.
			progressText.text = progress.ToString("P0");
		}
	}

    void OnCaptionChange(string caption)
    {
        if(captionText != null)
        {
            captionText.text = caption;
        }
    }
}
