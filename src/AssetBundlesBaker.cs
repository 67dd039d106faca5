/*
 * Abstract asset type whose subclasses implement Prepare and its counterpart Revert.
 */
using UnityEngine;

public abstract class AssetBundlesBaker : ScriptableObject
{
	public abstract void Prepare();
	public abstract void Revert();
}
