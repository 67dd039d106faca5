/*
 * Priority providers for asset bundle requests. GetById loads one from Resources under
 * AssetBundlePriorityProviders, and GetPriority receives a Params with the requesting object,
 * bundle name and asset type. The constant provider ignores these and returns its fixed priority.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public abstract class AssetBundlePriorityProvider : PriorityProvider<AssetBundlePriorityProvider.Params>
{

	public static AssetBundlePriorityProvider GetById(string id)
	{
		return Resources.Load<AssetBundlePriorityProvider>("AssetBundlePriorityProviders/" + id);
	}

	public struct Params
	{
		public UnityEngine.Object source;
		public string bundleName;
		public Type bundleType;
		
		public Params(UnityEngine.Object source, string bundleName, Type bundleType)
		{
			this.source = source;
			this.bundleName = bundleName;
			this.bundleType = bundleType;
		}
	}
}

public class ConstantAssetBundlePriorityProvider : AssetBundlePriorityProvider
{
	public int priority;
	public override int GetPriority(Params param)
	{
		return priority;
	}
}
