/// <summary>
/// Normalizes a name into a bundle name: "My Rock.v2" becomes "my_rock_v2".
/// </summary>
public class AssetBundlesUtils
{
	public static string GetBundleName(string name)
	{
		return name
		.Replace(' ', '_')
			.Replace('-', '_')
			.Replace('/', '_')
			.Replace('\\', '_')
			.Replace('.', '_')
			.ToLower();
	}
}
