/*
 * Runs a group of child content-loaders as one. Loading or unloading the composite starts every
 * child at once, and it finishes when each child has succeeded, failed or was already in the
 * target state. Load and Unload pass the children from GetChildLoaders to LoadAll or UnloadAll,
 * which give ExecuteLoaders the matching start call, events and target status. ExecuteLoaders
 * keeps a table of children still pending, each with its own listeners, and UnregisterLoader drops
 * a child once it is done. The shared ProcessResult ends successful only if no child raised an
 * error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary> A content-loader composed of other content-loaders. </summary>
public abstract class CompositeContentLoaderBase : ContentLoader
{
    //=========================================================================//
    //==== ABTRACT ============================================================//

    public abstract IEnumerable<ContentLoader> GetChildLoaders();

    //=========================================================================//
    //==== PROCESSES ==========================================================//

    protected override IEnumerator Load(ProcessResult result)
    {
        return LoadAll(GetChildLoaders(), result);
    }

    protected override IEnumerator Unload(ProcessResult result)
    {
        return UnloadAll(GetChildLoaders(), result);
    }

    /// <summary>
    /// Runs every loader in parallel and finishes only when each was already loaded or has raised
    /// its success or error event.
    /// </summary>
    public static IEnumerator LoadAll(IEnumerable<ContentLoader> loaders, ProcessResult result)
    {
        return ExecuteLoaders(loaders,
            l => l.Load(),
            l => l.onLoaded,
            l => l.onLoadError,
            LoadStatus.Loaded,
            result);
    }

    public static IEnumerator UnloadAll(IEnumerable<ContentLoader> loaders, ProcessResult result)
    {
        return ExecuteLoaders(loaders,
            l => l.Unload(),
            l => l.onUnloaded,
            l => l.onUnloadError,
            LoadStatus.NotLoaded,
            result);
    }

    static IEnumerator ExecuteLoaders(IEnumerable<ContentLoader> loaders,
        System.Action<ContentLoader> execute,
        System.Func<ContentLoader, UnityEvent> getSuccessEvent, System.Func<ContentLoader, StringEvent> getErrorEvent,
        LoadStatus targetStatus, ProcessResult result)
    {
        // Maps each pending child to the two listeners attached to it, so those same delegates can
        // be removed later. The coroutine ends once this table is empty.
        Dictionary<ContentLoader, pair<UnityAction, UnityAction<string>>> pendingLoaders =
            new Dictionary<ContentLoader, pair<UnityAction, UnityAction<string>>>();

        // Starts as success, so an empty or error-free run reports success; any child's error
        // flips it to false.
        result.success = true;

        foreach (ContentLoader loader in loaders)
        {
            // Null entries and repeated children are skipped, so a child listed twice is started
            // and awaited once.
            if (loader == null || pendingLoaders.ContainsKey(loader)) continue;

            UnityAction unregisterAction = () =>
                UnregisterLoader(loader, pendingLoaders, getSuccessEvent, getErrorEvent);

            UnityAction<string> errorAction = error =>
                {
                    UnregisterLoader(loader, pendingLoaders, getSuccessEvent, getErrorEvent);

                    result.success = false;
                    // Messages pile up one per line: errors "A" then "B" give "A\nB".
                    result.errorMessage = string.IsNullOrEmpty(result.errorMessage) ?
                        error : result.errorMessage + "\n" + error;
                };

            pendingLoaders.Add(loader, new pair<UnityAction, UnityAction<string>>(unregisterAction, errorAction));

            getSuccessEvent(loader).AddListener(unregisterAction);
            getErrorEvent(loader).AddListener(errorAction);
        }

        //Trigger loaders execution
        ContentLoader[] toExecute = CollectionUtils.ToArray<ContentLoader>(pendingLoaders.Keys);
        // A loader already in the target state skips its work and raises nothing, so it counts as
        // done.
        foreach (ContentLoader loader in toExecute)
            if (loader.Status == targetStatus) UnregisterLoader(loader, pendingLoaders, getSuccessEvent, getErrorEvent);
        // Starting a child can finish it at once and fire its events, which removes it from
        // pendingLoaders. Looping over the copied array rather than the dictionary keys keeps that
        // removal from breaking the loop.
        for (int i = toExecute.Length - 1; i >= 0; --i) execute(toExecute[i]);

        //Wait until all loaders finished
        while (pendingLoaders.Count > 0)
            yield return null;
    }

    static void UnregisterLoader(ContentLoader loader,
        Dictionary<ContentLoader, pair<UnityAction, UnityAction<string>>> pendingLoaders,
        System.Func<ContentLoader, UnityEvent> getSuccessEvent, System.Func<ContentLoader, StringEvent> getErrorEvent)
    {
        // Each listener removes itself on its first call, so a child is unregistered once.
        pair<UnityAction, UnityAction<string>> actions = pendingLoaders[loader];

        pendingLoaders.Remove(loader);

        getSuccessEvent(loader).RemoveListener(actions.first);
        getErrorEvent(loader).RemoveListener(actions.second);
    }
}
