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
			// Each name once, from a copy of the lookup map: the indexer updates every list entry of
			// a name, so walking the list would scale a duplicated name once per entry.
			foreach (var entry in ToDictionary())
			{
				this[entry.Key] *= scale;
			}
		}
	}
}
