/*
 * Raises onInvokeBegin with the collection, then onInvokeItem once per element in order, then
 * onInvokeEnd with the same collection. A null collection still fires both bracketing events, with
 * no items between them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	/// <summary>
	/// A trigger which executes a for-each loop on a collection.
	/// </summary>
	
	public class ForEachTrigger<ITEM, EVENT>
		: MonoBehaviour
			where EVENT : UnityEvent<ITEM>, new ()
	{
		public ObjectEvent onInvokeBegin = new ObjectEvent();
		public EVENT onInvokeItem = new EVENT();
		public ObjectEvent onInvokeEnd = new ObjectEvent();

		public void Invoke(ITEM[] array)
		{
			onInvokeBegin.Invoke(array);
			// The count is read once, so items that listeners append during the loop are not
			// visited.
			int count = array != null ? array.Length : 0;
			for (int i = 0; i < count; ++i)
			{
				onInvokeItem.Invoke(array[i]);
			}
			onInvokeEnd.Invoke(array);
		}
		
		
		public void Invoke(IList<ITEM> list)
		{
			onInvokeBegin.Invoke(list);
			int count = list != null ? list.Count : 0;
			for (int i = 0; i < count; ++i)
			{
				onInvokeItem.Invoke(list[i]);
			}
			onInvokeEnd.Invoke(list);
		}
		
		
		public void Invoke(IEnumerable<ITEM> enumerable)
		{
			onInvokeBegin.Invoke(enumerable);
			// A null enumerable skips the loop, the same as an empty one.
			if (enumerable != null)
			{
				foreach (var e in enumerable)
				{
					onInvokeItem.Invoke(e);
				}
			}
			onInvokeEnd.Invoke(enumerable);
		}
	}
}
