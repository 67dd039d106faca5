/// <summary>
/// Load lifecycle states, with Loading and Unloading as the transitional phases between NotLoaded
/// and Loaded.
/// </summary>
public enum LoadStatus
{
	NotLoaded, Loading, Loaded, Unloading
}
