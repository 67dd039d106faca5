/*
 * Extension methods that convert Unity Vector2, Vector3, Vector4 and Quaternion values to
 * SimpleJSON nodes and back, in two shapes: a positional array such as [x,y,z] and a keyed object
 * such as {"x":..,"y":..,"z":..}. Each To method has a matching From method that reads the same
 * shape and writes into a ref argument, so a caller can fill a field in place. Two more extensions
 * give string round-trips for IJsonWriter and IJsonReader through their own node methods.
 */
using SimpleJSON;
using UnityEngine;


public static class JsonableUtils
{
	// jsonable
	public static string ToJsonString(this IJsonWriter jsonable)
	{
		// The text is whatever node ToJsonNode builds, printed by SimpleJSON.
		return jsonable.ToJsonNode().ToString();
	}

	// jsonable
	public static void FromJsonString(this IJsonReader jsonable, string jsonStr)
	{
		// The whole string is parsed first, and the root node is passed to FromJsonNode.
		jsonable.FromJsonNode(JSON.Parse(jsonStr));
	}

	// vector2
	public static JSONArray ToJsonArray(this Vector2 v)
	{
		// Array index is the component position (0 is x, 1 is y), and FromJsonArray reads back in
		// the same order.
		var json = new JSONArray();
		json[0] = new JSONData(v.x);
		json[1] = new JSONData(v.y);
		return json;
	}

	// vector3
	public static JSONArray ToJsonArray(this Vector3 v)
	{
		var json = new JSONArray();
		json[0] = new JSONData(v.x);
		json[1] = new JSONData(v.y);
		json[2] = new JSONData(v.z);
		return json;
	}

	// vector4
	public static JSONArray ToJsonArray(this Vector4 v)
	{
		var json = new JSONArray();
		json[0] = new JSONData(v.x);
		json[1] = new JSONData(v.y);
		json[2] = new JSONData(v.z);
		json[3] = new JSONData(v.w);
		return json;
	}

	// quaternion
	public static JSONArray ToJsonArray(this Quaternion q)
	{
		var json = new JSONArray();
		json[0] = new JSONData(q.x);
		json[1] = new JSONData(q.y);
		json[2] = new JSONData(q.z);
		json[3] = new JSONData(q.w);
		return json;
	}

	// vector2
	public static void FromJsonArray(this IJsonReader parent, ref Vector2 v, JSONArray array)
	{
		// Components are matched by position, which inverts ToJsonArray.
		v.x = array[0].AsFloat;
		v.y = array[1].AsFloat;
	}

	// vector3
	public static void FromJsonArray(this IJsonReader parent, ref Vector3 v, JSONArray array)
	{
		v.x = array[0].AsFloat;
		v.y = array[1].AsFloat;
		v.z = array[2].AsFloat;
	}

	// vector4
	public static void FromJsonArray(this IJsonReader parent, ref Vector4 v, JSONArray array)
	{
		v.x = array[0].AsFloat;
		v.y = array[1].AsFloat;
		v.z = array[2].AsFloat;
		v.w = array[3].AsFloat;
	}

	// quaternion
	public static void FromJsonArray(this IJsonReader parent, ref Quaternion q, JSONArray array)
	{
		// Values are assigned exactly as stored, with no normalization of the quaternion.
		q.x = array[0].AsFloat;
		q.y = array[1].AsFloat;
		q.z = array[2].AsFloat;
		q.w = array[3].AsFloat;
	}


	// vector2
	public static JSONObject ToJsonClass(this Vector2 v)
	{
		// The keyed form is read by name, so key order in the object has no effect on
		// FromJsonClass.
		var json = new JSONObject();
		json.Add("x", new JSONData(v.x));
		json.Add("y", new JSONData(v.y));
		return json;
	}

	// vector3
	public static JSONObject ToJsonClass(this Vector3 v)
	{
		var json = new JSONObject();
		json.Add("x", new JSONData(v.x));
		json.Add("y", new JSONData(v.y));
		json.Add("z", new JSONData(v.z));
		return json;
	}

	// vector4
	public static JSONObject ToJsonClass(this Vector4 v)
	{
		var json = new JSONObject();
		json.Add("x", new JSONData(v.x));
		json.Add("y", new JSONData(v.y));
		json.Add("z", new JSONData(v.z));
		json.Add("w", new JSONData(v.w));
		return json;
	}

	// quaternion
	public static JSONObject ToJsonClass(this Quaternion q)
	{
		var json = new JSONObject();
		json.Add("x", new JSONData(q.x));
		json.Add("y", new JSONData(q.y));
		json.Add("z", new JSONData(q.z));
		json.Add("w", new JSONData(q.w));
		return json;
	}

	// vector2
	public static void FromJsonClass(this IJsonReader parent, ref Vector2 v, JSONObject json)
	{
		// Each component is looked up by its key name, which inverts ToJsonClass.
		v.x = json["x"].AsFloat;
		v.y = json["y"].AsFloat;
	}

	// vector3
	public static void FromJsonClass(this IJsonReader parent, ref Vector3 v, JSONObject json)
	{
		v.x = json["x"].AsFloat;
		v.y = json["y"].AsFloat;
		v.z = json["z"].AsFloat;
	}

	// vector4
	public static void FromJsonClass(this IJsonReader parent, ref Vector4 v, JSONObject json)
	{
		v.x = json["x"].AsFloat;
		v.y = json["y"].AsFloat;
		v.z = json["z"].AsFloat;
		v.w = json["w"].AsFloat;
	}

	// quaternion
	public static void FromJsonClass(this IJsonReader parent, ref Quaternion q, JSONObject json)
	{
		q.x = json["x"].AsFloat;
		q.y = json["y"].AsFloat;
		q.z = json["z"].AsFloat;
		q.w = json["w"].AsFloat;
	}
}
