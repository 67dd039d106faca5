/*
 * Read-only view of a list of items: its length, the displayer objects showing them, and the items
 * currently displayed.
 */
using Pulp;
using System.Collections.Generic;
using UnityEngine.Events;


/**
 * Defines a list of items.
 */
public interface IItemsList<ITEM, EVENT, DISPLAYER> 
	where EVENT : UnityEvent<ITEM>, new()
	where DISPLAYER : ItemDisplayer<ITEM, EVENT> {

	int Length {
		get;
	}

	IEnumerable<DISPLAYER> Displayers {
		get;
	}

	IEnumerable<ITEM> DisplayedItems {
		get;
	}

}
