/*
 * Replaces the shared Logging.Default with a UnityLogger whose maximum level depends on where the
 * code runs: editor, development build or release.
 */
using UnityEngine;

public class LoggerConfig : MonoBehaviour
{
	public LogLevel releaseMaxLevel;
	public LogLevel editorMaxLevel = LogLevel.All;
	public LogLevel developmentBuildMaxLevel = LogLevel.All;

	/// <summary>
	/// Reapplies on inspector edits, so level changes take effect without re-enabling the
	/// component.
	/// </summary>
	void OnValidate()
	{
		Apply();
	}

	void OnEnable()
	{
		Apply();
	}

	/// <summary>
	/// Development builds use developmentBuildMaxLevel, release builds releaseMaxLevel.
	/// </summary>
	void Apply()
	{
		if(Application.isEditor)
		{
			Logging.Default = new UnityLogger(editorMaxLevel);
		}
		else if(Debug.isDebugBuild)
		{
			Logging.Default = new UnityLogger(developmentBuildMaxLevel);
		}
		else
		{
			Logging.Default = new UnityLogger(releaseMaxLevel);
		}
	}
}
