/*
 * Abstract asset base for two-way lookup between names and Types, using the Try pattern in each
 * direction.
 */
using System;
using UnityEngine;


namespace Pulp
{
	public abstract class TypeNamesProvider : ScriptableObject
	{
		/*===================================================
		================       Methods       ================
		===================================================*/
		public abstract bool TryGetType(string name, out Type type);
		public abstract bool TryGetName(Type type, out string name);
	}
}
