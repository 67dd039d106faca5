/// <summary>
/// A free 3D view plus five fixed directional views.
/// </summary>
public enum ViewMode
{
	View3D, Top, Left, Right, Front, Back
}
