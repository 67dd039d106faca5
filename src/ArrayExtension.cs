/*
 * Filters Unity objects down to those of one type.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ArrayExtension {
	public static EXT_TYPE[] Extract<EXT_TYPE>(this Object[] items) where EXT_TYPE: Object {
		List<EXT_TYPE> result = new List<EXT_TYPE>();
		// Walks backwards, so matches come out in reverse input order.
		for (int i = items.Length-1; i >= 0; i--) {
			if (items[i] is EXT_TYPE) {
				result.Add(items[i] as EXT_TYPE);
			}
		}
		
		return result.ToArray();
	}
}
