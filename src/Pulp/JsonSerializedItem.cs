/*
 * Serializable pair of strings, a type and a value, that Unity's serializer can store.
 */
using UnityEngine;

namespace Pulp {
	[System.Serializable]
	public class JsonSerializedItem {
		public string type;
		public string value;
	}
}
