/*
 * Gives every named table a non-generic SortByNames, and defines the serialized name and item pair
 * each table stores in its list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{

	public abstract class NamedItemsTableBase : BetterScriptableObject
	{
		public abstract void SortByNames();
	}

	public abstract class NamedItemsTableEntry<ITEM>
	{

		[DelayedAttribute]
		public string name;
		public ITEM item;

		public KeyValuePair<string, ITEM> ToKeyValuePair()
		{
			return new KeyValuePair<string, ITEM>(name, item);
		}

	}
}
