/*
 * Draws items at random without replacement from a pool in which each item appears stock times.
 * The pool is refilled when it empties. Each draw picks a slot uniformly from the remaining total,
 * then walks the list subtracting stocks to find the item that slot belongs to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class StockbasedRandom<T> : MonoBehaviour {

	[Serializable]
	public class Item {
		public T value;
		public int stock;
		[HideInInspector]
		public int currentStock;
	}

	[SerializeField]
	private List<Item> items;

	public List<Item> Items{
		get{ return items; }
		set{ items = value; RefreshTotalScore(); }
	}

	private int totalStock;

	protected virtual void Awake(){
		RefreshTotalScore();
	}

	private void RefreshTotalScore(){
		totalStock = 0;
		if(items != null){
			foreach(var i in items){
				// Clamps negative stock to zero in place and refills currentStock for each item.
				totalStock += i.currentStock = i.stock = Mathf.Max(0, i.stock);
			}
		}
	}

	public T Next(){
		if(totalStock == 0){
			foreach(var i in items){
				i.currentStock = i.stock;
				totalStock += i.currentStock;
			}
		}
		// Example: stocks 2 and 1 give total 3; a roll of 2 leaves 0 after the first item, then -1
		// after the second, so the second item is chosen.
		int value = UnityEngine.Random.Range(0, totalStock);
		--totalStock;
		foreach(var i in items){
			value -= i.currentStock;
			if(value < 0){
				--i.currentStock;
				return i.value;
			}
		}
		return default(T);
	}
}
