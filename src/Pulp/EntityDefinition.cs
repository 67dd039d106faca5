/*
 * An editor-created asset describing an entity: its namespace and an ordered list of fields, each
 * with a name, a serializable type, an indexing kind and an optional link to another entity
 * definition.
 */
using System;
using UnityEngine;


namespace Pulp
{
	[CreateAssetMenu(menuName = "PulpBundle/CodeGen/Entity Definition")]
	public class EntityDefinition : ScriptableObject
	{
		public string nameSpace = string.Empty;

		/// <summary>
		/// Starts as an empty array instead of null, so code can loop over the fields of a new
		/// asset directly.
		/// </summary>
		public Field[] fields = new Field[0];


		[Serializable]
		public class Field
		{
			public string name;
			public SerializableType type;
			public FieldIndexing indexing;
			/// <summary>
			/// Another definition this field refers to, through which definitions can reference
			/// each other.
			/// </summary>
			public EntityDefinition foreignKeyType;
		}


		/// <summary>
		/// Indexing kinds a field can take, with None as the default for a newly created field.
		/// </summary>
		public enum FieldIndexing
		{
			None,
			PrimaryKey,
			Unique,
			Indexed
		}
	}

}
