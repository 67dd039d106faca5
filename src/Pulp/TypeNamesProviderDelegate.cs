/*
 * An asset that forwards both lookups to another assigned provider. With no provider, each lookup
 * returns false and a null output.
 */
using System;
using UnityEngine;


namespace Pulp
{
	[CreateAssetMenu(menuName = "PulpBundle/TypeNamesProviderDelegate")]
	public class TypeNamesProviderDelegate : TypeNamesProvider
	{
		public TypeNamesProvider provider;

		public override bool TryGetName(Type type, out string name)
		{
			// Unity's object bool check also treats a destroyed provider as missing.
			if(provider)
			{
				return provider.TryGetName(type, out name);
			}
			else
			{
				name = null;
				return false;
			}
		}

		public override bool TryGetType(string name, out Type type)
		{
			if(provider)
			{
				return provider.TryGetType(name, out type);
			}
			else
			{
				type = null;
				return false;
			}
		}
	}
}
