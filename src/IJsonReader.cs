/*
 * Contract for filling an object's state from a SimpleJSON node.
 */
using SimpleJSON;

public interface IJsonReader {

	void FromJsonNode(JSONNode node);

}
