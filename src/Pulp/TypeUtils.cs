/*
 * Reflection helpers written as extension methods on Type: creating an instance, getting a type's
 * default value, testing whether a type derives from or implements an open generic type, and
 * finding the element type of a sequence. GetEnumerableElementType relies on FindIEnumerable,
 * which searches the type's generic arguments, its interfaces and its base chain recursively for a
 * closed IEnumerable<T>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pulp
{
    public static class TypeUtils
    {
        public static object CreateInstance(this Type type)
        {
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Returns the default value of the given type (null for reference types).
        /// </summary>
        public static object Default(this Type type)
        {
            // Reference types, void and a null type all give null, as default(T) does for
            // reference types.
            if (type == null || !type.IsValueType || type == typeof(void))
                return null;

            if (type.ContainsGenericParameters)
                throw new ArgumentException("[TypeUtils.Default(Type)] Error: The supplied value type <" + type + "> contains generic parameters, so the default value cannot be retrieved");

            // Primitives and types not flagged top-level non-public go to
            // Activator.CreateInstance, which builds the zero-initialized value of a value type.
            if (type.IsPrimitive || !type.IsNotPublic)
            {
                try
                {
                    return Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    throw new ArgumentException("[TypeUtils.Default(Type)] Error: The Activator.CreateInstance method could not "
                               + "create a default instance of the supplied value type <" + type + "> (Inner Exception message: \"" + e.Message + "\")", e);
                }
            }

            throw new ArgumentException("[TypeUtils.Default(Type)] Error: The supplied value type <" + type + "> is not a publicly-visible type, so the default value cannot be retrieved");
        }

        /// <summary>
        /// Tells whether the given type implements or derives from the given open generic type.
        /// </summary>
        public static bool IsAssignableToGenericType(this Type givenType, Type genericType)
        {
            // The type itself is checked first, then its interfaces; then the base chain is walked
            // recursively until object.
            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;

            Type[] interfaceTypes = givenType.GetInterfaces();

            foreach (Type it in interfaceTypes)
            {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
                    return true;
            }

            Type baseType = givenType.BaseType;
            if (baseType == null) return false;

            // Tests the base class directly before recursing, so List<int> matches IEnumerable<>
            // through its interfaces, and a class deriving from List<int> matches List<> through
            // its base.
            return baseType.IsGenericType && baseType.GetGenericTypeDefinition() == genericType || IsAssignableToGenericType(baseType, genericType);
        }

        /// <summary>
        /// Returns the element type of an array or enumerable type.
        /// </summary>
        public static Type GetEnumerableElementType(this Type seqType)
        {
            if (seqType.IsArray)
                return seqType.GetElementType();

            Type ienum = FindIEnumerable(seqType);

            // For Dictionary<string,int> the search finds IEnumerable<KeyValuePair<string,int>>,
            // so the element type is KeyValuePair<string,int>; a type that is not a sequence gives
            // null.
            return ienum != null ? ienum.GetGenericArguments()[0] : null;
        }

        /// <summary>
        /// Finds the IEnumerable&lt;T&gt; implemented by the given type, if any.
        /// </summary>
        public static Type FindIEnumerable(this Type seqType)
        {
            // String is excluded so it is not treated as a sequence of char.
            if (seqType == null || seqType == typeof(string))
                return null;

            if (seqType.IsArray)
                return typeof (IEnumerable<>).MakeGenericType(seqType.GetElementType());

            // Tries each type argument as T first, so List<int> yields IEnumerable<int> without
            // scanning its interfaces.
            if (seqType.IsGenericType)
            {
                foreach (Type arg in seqType.GetGenericArguments())
                {
                    Type ienum = typeof(IEnumerable<>).MakeGenericType(arg);

                    if (ienum.IsAssignableFrom(seqType))
                        return ienum;
                }
            }

            // Interfaces are searched recursively in the order reflection returns them, and the
            // first match wins.
            Type[] interfaces = seqType.GetInterfaces();

            if (interfaces != null && interfaces.Length > 0)
            {
                foreach (Type iface in interfaces)
                {
                    Type ienum = FindIEnumerable(iface);

                    if (ienum != null) return ienum;
                }
            }

            // Base classes are tried last, and the walk stops before object.
            if (seqType.BaseType != null && seqType.BaseType != typeof(object))
                return FindIEnumerable(seqType.BaseType);

            return null;
        }
    }
}
