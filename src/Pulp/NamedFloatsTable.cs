using UnityEngine;

namespace Pulp
{

	[System.Serializable]
	public class NamedFloatsTableEntry : NamedItemsTableEntry<float>
	{
	}

	[CreateAssetMenu(menuName = "PulpBundle/NamedItemsTables/NamedFloatsTable")]
	public class NamedFloatsTable : NamedItemsTable<float, NamedFloatsTableEntry>
	{
		/// <summary>
		/// Multiplies every value by scale, for example 2 doubles every entry.
		/// </summary>
		public void ScaleAllValues(float scale)
		{
			foreach (var entry in this)
			{
				// Writes through the indexer while iterating; this relies on the table's
				// enumerator tolerating changes to values.
				this[entry.Key] *= scale;
			}
		}
	}
}
