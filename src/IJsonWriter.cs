using SimpleJSON;

/// <summary>
/// Implemented by types that can produce a JSON node of themselves.
/// </summary>
public interface IJsonWriter {

	/**
	 * Returns a JSON representation of the instance of this class.
	 */
	JSONNode ToJsonNode();

}
