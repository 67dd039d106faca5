using System.Linq;
using UnityEngine;

public class AssetBundlesId : ScriptableObject
{
	[SerializeField]
	private int id;

	public int BundleVersion
	{
		get { return id; }
		set { PlayerPrefs.SetInt(playerPrefKey, id = value); } //Update cache version even when id is read-only, to make sure the id is correctly remembered from the start
	}

	public const string bundleCacheFile = "bundle_version.txt";
	private const string playerPrefKey = "BundleCacheIdKey";

	/// <summary>
	/// Stores the new id in PlayerPrefs too, like the setter.
	/// </summary>
	public int IncrementId()
	{
		++id;
		PlayerPrefs.SetInt(playerPrefKey, id);
		return id;
	}

	private void OnEnable()
	{
		// On load the stored id, or 0 if none, replaces the serialized value.
		BundleVersion = PlayerPrefs.GetInt(playerPrefKey, defaultValue: 0);
	}
}
