/// <summary>
/// Kinds of camera, separating render, shadow and canvas cameras.
/// </summary>
public enum CameraType {

	CameraRender, CameraShadow, CameraCanvas

}
