using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// A config asset holding a list of honorifics<->names relations.
	/// </summary>
	[CreateAssetMenu]
	public class HonorificsLocalizationConfig : ScriptableObject
	{
		public List<LocalizedHonorific> honorifics;
		
		void OnValidate()
		{
			// Keeps the list ordered by honorific value after each inspector edit; a null list
			// throws here.
			honorifics.Sort((LocalizedHonorific h1, LocalizedHonorific h2)=>{
				return h1.value.CompareTo(h2.value);
			});
		}
		
		public LocalizedHonorific GetLocalized(Honorific honorific)
		{
			// Returns null when no entry matches.
			return honorifics.Find(h=> h.value == honorific);
		}
	}
}
