/// <summary>
/// Boolean condition on an asset.
/// This allows to share common conditions between various asset types.
/// For example, an AssetCondition could be an "IsOnLayer" condition, and be
/// implemented for textures, animation, models and prefabs.
/// </summary>
public abstract class AssetCondition : UnityEngine.ScriptableObject, ICondition<UnityEngine.Object>
{
	[UnityEngine.SerializeField]
	bool not;

	protected abstract bool InternalTest(UnityEngine.Object asset);

	/// <summary>
	/// Returns true if the test passes for the given asset.
	/// </summary>
	public bool Test(UnityEngine.Object asset) { return InternalTest(asset) != not; }
	
	/// <summary>
	/// Returns true if the test passes for the given asset.
	/// Duplicate alias of Test().
	/// </summary>
	public bool IsTrueFor(UnityEngine.Object asset) { return Test(asset); }

	/// <summary>
	/// Returns false if the test passes for the given asset.
	/// </summary>
	public bool IsFalseFor(UnityEngine.Object asset) { return !Test(asset); }
}
