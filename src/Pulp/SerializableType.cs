/*
 * Wraps a System.Type so Unity can serialize it by storing the assembly-qualified name. Setting
 * either Type or AssemblyQualifiedName updates the other. OnBeforeSerialize rewrites the name from
 * the type, and OnAfterDeserialize resolves the type from the name. A name that no longer resolves
 * becomes a null type and then a null name, so a stale name is cleared on load.
 */
using UnityEngine;
using System;

namespace Pulp
{
	[Serializable]
	public struct SerializableType : ISerializationCallbackReceiver {
		
		
		public static readonly SerializableType empty = new SerializableType((System.Type)null);

		public static Type GetType(string assemblyQualifiedName)
		{
			// Unknown names yield null instead of throwing, and matching is case-sensitive.
			return string.IsNullOrEmpty(assemblyQualifiedName) ? null : Type.GetType(assemblyQualifiedName, false, false);
		}

		private Type type;
		[UnityEngine.SerializeField]
		private string assemblyQualifiedName;

		public SerializableType (Type type) {
			// A struct constructor must assign every field before it can call the Type setter.
			this.type = null;
			assemblyQualifiedName = null;
			Type = type;
		}

		public Type Type { get { return type; } set {
				if(value != type) {
					type = value; 
					UpdateAssemblyQualifiedNameFromType();
				}
			} 
		}

		public string AssemblyQualifiedName { get { return assemblyQualifiedName; } set { 
				if(value != assemblyQualifiedName) {
					assemblyQualifiedName = value;
					UpdateTypeFromAssemblyQualifiedName();
				}
			} }

		
		public string Name {get{ return type != null ? type.Name : null;}}

		#region Serialization

		public void OnBeforeSerialize () {
			UpdateAssemblyQualifiedNameFromType();
		}

		public void OnAfterDeserialize () {
			UpdateTypeFromAssemblyQualifiedName();
		}

		private void UpdateAssemblyQualifiedNameFromType () {
			assemblyQualifiedName = type != null ? type.AssemblyQualifiedName : null;
		}

		private void UpdateTypeFromAssemblyQualifiedName () {
			type = GetType(assemblyQualifiedName);
			// Writing the name back from the resolved type normalises it, clearing it to null when
			// resolution failed.
			UpdateAssemblyQualifiedNameFromType();
		}

		#endregion

		public override string ToString () {
			return string.Format ("[SerializableType: {0}]", AssemblyQualifiedName);
		}

		#region Operators

		public static implicit operator Type (SerializableType type) {
			return type.Type;
		}

		public static implicit operator SerializableType (Type type) {
			return new SerializableType(type);
		}

		#endregion

		#region Utility

		public override bool Equals (object obj) {
			// Equality compares the stored names, not the Type objects.
			return ((SerializableType)obj).assemblyQualifiedName == this.assemblyQualifiedName;
		}

		public override int GetHashCode () {
			return Type != null ? Type.GetHashCode() : 0;
		}

		public static bool operator == (SerializableType first, SerializableType second) {
			if(object.ReferenceEquals(first, second)){
				return true;
			}
			if((object)first == null || (object)second == null){
				return false;
			}
			return first.Equals(second);
		}

		public static bool operator != (SerializableType first, SerializableType second) {
			return !(first == second);
		}

		#endregion
	}
}
