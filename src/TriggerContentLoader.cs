/*
 * Load and Unload coroutines wait, one frame at a time, until outside code reports the outcome:
 * SetLoaded or SetLoadError fill the stored result and end a load, and SetUnloaded or
 * SetUnloadError do the same for an unload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerContentLoader : ContentLoader {

	private bool loading;
	private ProcessResult loadResult;

	private bool unloading;
	private ProcessResult unloadResult;

	protected override IEnumerator Load(ProcessResult result) {
		loading = true;
		loadResult = result;
		while (loading) {
			yield return null;
		}
		loadResult = null;
	}

	public void SetLoaded() {
		// Calls made while no load is waiting are ignored, so a late or repeated report cannot
		// overwrite a finished result.
		if (loading) {
			loadResult.success = true;
			loading = false;
		}
	}

	public void SetLoadError(string error) {
		if (loading) {
			loadResult.success = false;
			loadResult.errorMessage = error;
			loading = false;
		}
	}

	protected override IEnumerator Unload(ProcessResult result) {
		unloading = true;
		unloadResult = result;

		while (unloading) {
			yield return null;
		}

		unloadResult = null;
	}

	public void SetUnloaded() {
		if (unloading) {
			unloadResult.success = true;
			unloading = false;
		}
	}

	public void SetUnloadError(string error) {
		if (unloading) {
			unloadResult.success = false;
			unloadResult.errorMessage = error;
			unloading = false;
		}
	}

}
