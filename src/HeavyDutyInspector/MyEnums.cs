/*
 * Four option enums whose members take implicit values from zero, in the order listed.
 */
namespace HeavyDutyInspector
{
	public enum PathOptions
	{
		RelativeToAssets, RelativeToResources, FilenameOnly
	}

	public enum CommentType
	{
		Error, Info, None, Warning
	}

	public enum Alignment
	{
		Left, Center, Right
	}

	public enum Style
	{
		Box, Line
	}
}
