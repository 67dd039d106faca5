/*
 * Reference-counts one value per key: AddOrIncrement creates an entry at count 1 or raises the
 * count for an equal value, and Decrement lowers it, removing the entry instead of letting it
 * reach zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class CountBasedCache<KEY, VALUE>{
	class Data{
		public int count;
		public VALUE value;
		
		public Data(VALUE value){
			this.value = value;
			this.count = 1;
		}
	}
	
	public CountBasedCache ()
	{
	}
	
	private Dictionary<KEY, Data> map = new Dictionary<KEY, Data>();
	
	public void AddOrIncrement(KEY key, VALUE value){
		Data exist;
		map.TryGetValue(key, out exist);
			
		// An unequal value for an existing key is only logged, and the stored count and value stay
		// unchanged.
		if (exist != null){
			if (!value.Equals(map[key].value)){
				Debug.LogError("["+GetType()+"] Key exist with different assigned value");
				
				return;
			}
			map[key].count++;
		} else {
			map.Add(key, new Data(value));
		}
	}
	
	public bool Contains(KEY key){
		return map.ContainsKey(key);
	}
	
	public VALUE this[KEY key]{
		get{
			return map[key].value;
		}
	}
	
	public void Decrement(KEY key){
		if (map[key].count > 1){
			map[key].count --;
		} else {
			map.Remove(key);
		}
	}
}
