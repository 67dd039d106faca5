using UnityEngine;

public class LoggerConfig : MonoBehaviour
{
	public LogLevel releaseMaxLevel;
	public LogLevel editorMaxLevel = LogLevel.All;
	public LogLevel developmentBuildMaxLevel = LogLevel.All;

	void OnValidate()
	{
		Apply();
	}

	void OnEnable()
	{
		Apply();
	}

	/// <summary>
	/// developmentBuildMaxLevel is not read here; non-editor builds use releaseMaxLevel.
	/// </summary>
	void Apply()
	{
		if(Application.isEditor)
		{
			Logging.Default = new UnityLogger(editorMaxLevel);
		}
		else
		{
			Logging.Default = new UnityLogger(releaseMaxLevel);
		}
	}
}
