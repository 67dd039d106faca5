/*
 * Inspector attribute storing the interface types passed for a field.
 */
using UnityEngine;
using System;

namespace Pulp {
	public class ImplementsAttribute : PropertyAttribute {
		public Type[] interfaces;
		
		public ImplementsAttribute(params Type[] interfaces) {
			this.interfaces = interfaces;
		}
	}
}
