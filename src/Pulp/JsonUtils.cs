/*
 * Converts between JSON text and .NET objects by branching on the target type. Strings,
 * primitives, decimal, arrays and generic collections go through SimpleJSON nodes, with
 * per-element parser delegates chosen by GetParseMethod, and any other type goes to Unity's
 * JsonUtility. ToJson mirrors this on output, writing arrays and collections element by element
 * through recursive ToJson calls. Pretty output indents each nested element with one more tab.
 * Failures on the JsonUtility path and in FromJson(JSONNode, Type) are logged and return
 * TypeUtils.Default(type) instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Text;
using SimpleJSON;
using UnityEngine;


namespace Pulp
{
	public static class JsonUtils
	{
		/// <summary>
		/// Both double and single quotes count as string delimiters in FromJson.
		/// </summary>
		public static readonly char[] QUOTES = new char[]{'"', '\''};


		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static void FromJson<T>(string json, out T result)
		{
			result = (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if(type == typeof(string))
			{
				// A string is taken as the text between the first and the last quote of either
				// kind, with escape sequences unescaped; for "'abc'" this gives abc.
				int start = json.IndexOfAny(QUOTES);
				// With no quote, end equals start (-1), and with only one quote LastIndexOfAny
				// finds that same one, so both cases return null.
				int end = start >= 0 ? json.LastIndexOfAny(QUOTES) : start;
				if(end > start)
				{
					++start;
					return Regex.Unescape(json.Substring(start, end - start));
				}
				else
				{
					return null;
				}
			}
			else if(type.IsPrimitive || type == typeof(decimal))
			{
				// The text is parsed to a node, and the type's parser then reads that node's
				// Value.
				return FromJson(JSON.Parse(json), type);
			}
			else if(type.IsArray)
			{
				// This path calls ToArray directly with no handler, so an element parse error such
				// as int.Parse on "x" propagates to the caller.
				return ToArray(JSON.Parse(json).AsArray, type);
			}
			else if(TypeUtils.IsAssignableToGenericType(type, typeof(ICollection<>)))
			{
				return ToGenericCollection(JSON.Parse(json).AsArray, type);
			}
			else
			{
				try
				{
					// All other types go to JsonUtility; an exception is logged and replaced by
					// the type's default.
					return JsonUtility.FromJson(json, type);
				}
				catch(Exception ex)
				{
					Debug.LogException(new Exception("[JsonUtils.FromJson] Failed to parse " + type.Name + " '" + json + "'", ex));
					return TypeUtils.Default(type);
				}
			}
		}

		public static object FromJson(JSONNode json, Type type)
		{
			try
			{
				// Parser exceptions, for example OverflowException for "300" as byte, are caught
				// here and logged.
				return GetParseMethod(type).Invoke(json);
			}
			catch(Exception ex)
			{
				Debug.LogException(new Exception("[JsonUtils.FromJson] Failed to parse " + type.Name + " '" + (string)json + "'", ex));
				return TypeUtils.Default(type);
			}
		}


		private static Array ToArray(JSONArray jsArray, Type arrayType)
		{
			if(jsArray == null)
				return null;

			Type elementType = arrayType.GetElementType();
			// The parser is chosen once for the element type and reused for every element; nested
			// arrays recurse through it.
			Func<JSONNode, object> ToType = GetParseMethod(elementType);
			int count = jsArray.Count;

			var array = Array.CreateInstance(elementType, count);
			// Each slot is set independently, so filling from the last index down gives the same
			// array as filling upward.
			for(int i = count-1; i >= 0; --i)
			{
				array.SetValue(ToType(jsArray[i]), i);
			}

			return array;
		}

		private static object ToGenericCollection(JSONArray jsArray, Type collectionType)
		{
			if(jsArray == null)
				return null;

			Type elementType = TypeUtils.GetEnumerableElementType(collectionType);
			Func<JSONNode, object> ToType = GetParseMethod(elementType);
			int count = jsArray.Count;

			object list = TypeUtils.CreateInstance(collectionType);
			// Add is looked up by its exact element-type parameter.
			MethodInfo addMethod = collectionType.GetMethod("Add", new Type[]{elementType});
			object[] addArgs = new object[1];
			// Elements are added in JSON order.
			for(int i = 0; i < count; ++i)
			{
				addArgs[0] = ToType(jsArray[i]);
				addMethod.Invoke(list, addArgs);
			}

			return list;
		}

		private static Func<JSONNode, object> GetParseMethod(Type type)
		{
			if(type == typeof(string))
			{
				return ToString;
			}
			else if(type.IsPrimitive || type == typeof(decimal))
			{
				     // Primitive types not listed here (IntPtr, UIntPtr) fall through to a
				     // delegate that returns the default value.
				     if(type == typeof(byte))    return ToByte;
				else if(type == typeof(sbyte))   return ToSByte;
				else if(type == typeof(int))     return ToInt;
				else if(type == typeof(uint))    return ToUInt;
				else if(type == typeof(short))   return ToShort;
				else if(type == typeof(ushort))  return ToUShort;
				else if(type == typeof(long))    return ToLong;
				else if(type == typeof(ulong))   return ToULong;
				else if(type == typeof(float))   return ToFloat;
				else if(type == typeof(double))  return ToDouble;
				else if(type == typeof(char))    return ToChar;
				else if(type == typeof(bool))    return ToBool;
				else if(type == typeof(decimal)) return ToDecimal;
				else return (json) => TypeUtils.Default(type);
			}
			else if(type.IsArray)
			{
				return (json) => ToArray(json.AsArray, type);
			}
			else if(TypeUtils.IsAssignableToGenericType(type, typeof(ICollection<>)))
			{
				return (json) => ToGenericCollection(json.AsArray, type);
			}
			else
			{
				return (json) =>
				{
					try
					{
						return JsonUtility.FromJson(json.ToString(), type);
					}
					catch(Exception ex)
					{
						Debug.LogException(new Exception("[JsonUtils.FromJson] Failed to parse " + type.Name + " '" + (string)json + "'", ex));
						return TypeUtils.Default(type);
					}
				};
			}
		}

		private static object ToString(JSONNode json) 
		{
			return json.Value;
		}

		private static object ToByte(JSONNode json) 
		{
			// Parses the node's string Value, so "300" throws OverflowException for byte.
			return byte.Parse(json.Value);
		}

		private static object ToSByte(JSONNode json) 
		{
			return sbyte.Parse(json.Value);
		}

		private static object ToInt(JSONNode json) 
		{
			return int.Parse(json.Value);
		}

		private static object ToUInt(JSONNode json) 
		{
			return uint.Parse(json.Value);
		}

		private static object ToShort(JSONNode json) 
		{
			return short.Parse(json.Value);
		}

		private static object ToUShort(JSONNode json) 
		{
			return ushort.Parse(json.Value);
		}

		private static object ToLong(JSONNode json) 
		{
			return long.Parse(json.Value);
		}

		private static object ToULong(JSONNode json) 
		{
			return ulong.Parse(json.Value);
		}

		private static object ToFloat(JSONNode json) 
		{
			// Invariant culture makes "1.5" parse with a dot whatever the machine locale.
			return float.Parse(json.Value, CultureInfo.InvariantCulture);
		}

		private static object ToDouble(JSONNode json) 
		{
			return double.Parse(json.Value, CultureInfo.InvariantCulture);
		}

		private static object ToChar(JSONNode json) 
		{
			// Only the first character is kept, so "ab" gives 'a', and an empty Value throws.
			return json.Value[0];
		}

		private static object ToBool(JSONNode json) 
		{
			// bool.Parse accepts "true" and "false" in any letter case.
			return bool.Parse(json.Value);
		}

		private static object ToDecimal(JSONNode json)
		{
			return decimal.Parse(json.Value, CultureInfo.InvariantCulture);
		}


		public static string ToJson(object obj, bool prettyPrint)
		{
			// A null obj is written as null; otherwise its runtime type picks the writer.
			if(obj == null)
				return "null";
			Type type = obj.GetType();
			// The writer follows the runtime type, so a collection passed as object still becomes
			// a JSON array.
			return GetToJsonMethod(type, prettyPrint).Invoke(obj);
		}

		private static Func<object, string> GetToJsonMethod(Type type, bool prettyPrint)
		{
			if(type == typeof(string))
			{
				// The string is escaped by SimpleJSON and wrapped in double quotes.
				return (obj) => '"' + JSONNode.Escape((string)obj) + '"';
			}
			else if(type.IsPrimitive || type == typeof(decimal))
			{
				// Primitive output uses the invariant culture; bools are lower case and chars are
				// quoted like strings.
				return (obj) => obj is bool ? ((bool)obj ? "true" : "false")
					: obj is char ? '"' + JSONNode.Escape(obj.ToString()) + '"'
					: Convert.ToString(obj, CultureInfo.InvariantCulture);
			}
			else if(type.IsArray)
			{
				return (obj) => ToJsonArray((Array)obj, prettyPrint);
			}
			else if(typeof(ICollection).IsAssignableFrom(type)
				|| TypeUtils.IsAssignableToGenericType(type, typeof(ICollection<>)))
			{
				// Non-generic ICollection types are also written as arrays here.
				return (obj) => ToJsonArray((IEnumerable)obj, prettyPrint);
			}
			else
			{
				// Every other type is handed to JsonUtility with the same prettyPrint flag.
				return (obj) => JsonUtility.ToJson(obj, prettyPrint);
			}
		}

		public static string ToJsonArray(IEnumerable collection, bool prettyPrint)
		{
			if(collection == null)
				return null;

			// The enumerator is advanced once to detect an empty sequence, so the first element is
			// written from Current before the loop.
			var enumerator = collection.GetEnumerator();

			// if empty ienumerable
			if(!enumerator.MoveNext())
				return "[]";

			string start, separator, end;
			GetJsonArrayStrings(prettyPrint, out start, out separator, out end);

			// if pretty print, indent elements
			int indent = prettyPrint ? 1 : 0;

			var sb = new StringBuilder();
			sb.Append(start);
			// Nested output indents one more level per depth; in pretty form [[1]] becomes
			// "[\n\t[\n\t\t1\n\t]\n]".
			sb.Append(Indent(ToJson(enumerator.Current, prettyPrint), indent));
			while(enumerator.MoveNext())
			{
				sb.Append(separator);
				sb.Append(Indent(ToJson(enumerator.Current, prettyPrint), indent));
			}
			sb.Append(end);

			return sb.ToString();
		}

		private static void GetJsonArrayStrings(bool prettyPrint, out string start, out string separator, out string end)
		{
			if(prettyPrint)
			{
				// The pretty form puts each element on its own line between the brackets.
				start = "[\n";
				separator = ",\n";
				end = "\n]";
			}
			else
			{
				start = "[";
				separator = ",";
				end = "]";
			}
		}

		/// <summary>
		/// Adds n tabs in front of each line of the given string
		/// </summary>
		private static string Indent(string source, int indentLvl)
		{
			// Level 0 (compact output) returns the source unchanged.
			if(indentLvl <= 0)
				return source;

			int length = source.Length;
			var sb = new StringBuilder(2 * length);
			
			int lineStart = 0;
			int lineEnd = source.IndexOf('\n');
			// The loop stops at -1 (no newline left) or when a line is empty because its '\n' is
			// at lineStart; in that case the whole rest, blank line included, is appended below as
			// one tail with a single indent.
			while(lineEnd > lineStart)
			{
				// include the line end character, and then insert indentation before appending the rest of the line's characters
				++lineEnd;
				sb.Append('\t', indentLvl);
				sb.Append(source, lineStart, lineEnd - lineStart);

				// move to next line
				lineStart = lineEnd;
				lineEnd = source.IndexOf('\n', lineStart);
			}

			// if reached the last line's begin, then indent and append last line
			if(lineStart < length)
			{
				// Trailing text without a final newline gets its own indent; a source ending in
				// '\n' leaves lineStart at length and adds nothing.
				sb.Append('\t', indentLvl);
				sb.Append(source, lineStart, length - lineStart);
			}

			return sb.ToString();
		}
	}
}
