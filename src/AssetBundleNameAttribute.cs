/*
 * Property attribute for asset bundle name fields, with an editable flag.
 */
using UnityEngine;

public class AssetBundleNameAttribute : PropertyAttribute
{
	public bool editable;
	public AssetBundleNameAttribute() {}
	public AssetBundleNameAttribute(bool editable)
	{
		this.editable = editable;
	}
}
