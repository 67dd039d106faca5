// Stand-in for Unity: JsonUtility for real with Unity's rules - public and [SerializeField] fields of the type and
// its bases (no properties, no dictionaries, no static/readonly/[NonSerialized]), [Serializable] classes and structs
// nested, arrays and List<T>, enums as numbers, Unity value types (Vector3, Color, Rect...) as objects of their fields,
// null strings/arrays/classes written as empty ones, numbers in the invariant culture, floats with a ".0" when whole.
// UnityEngine.Object references are written as {"instanceID":n} and not read back. ISerializationCallbackReceiver
// is called. Unknown keys are ignored; missing keys leave fields as they are (FromJsonOverwrite).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ================= writing =================
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (SerializationRules.IsPlain(t) || t.IsArray || SerializationRules.IsListType(t) || obj is GameObject || obj is Component && !(obj is MonoBehaviour))
                return "{}";
            var sb = new StringBuilder();
            WriteObject(sb, obj, t, prettyPrint, 0);
            return sb.ToString();
        }

        static void Indent(StringBuilder sb, bool pretty, int level)
        {
            if (!pretty) return;
            sb.Append('\n');
            sb.Append(' ', level * 4);
        }

        static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int level)
        {
            if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            var fields = FieldsOf(type);
            sb.Append('{');
            bool first = true;
            foreach (var f in fields)
            {
                if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                Indent(sb, pretty, level + 1);
                WriteString(sb, JsonName(type, f));
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, obj == null ? null : GetField(type, f, obj), f.FieldType, pretty, level + 1);
            }
            if (!first) Indent(sb, pretty, level);
            sb.Append('}');
        }

        static bool IsRect(Type t) => t == typeof(Rect);

        static readonly string[] RectNames = { "x", "y", "width", "height" };

        /// <summary>Fields written for a type: Unity value types by their fields, others by the serialization rules.</summary>
        static FieldInfo[] FieldsOf(Type type)
        {
            if (SerializationRules.IsStandInType(type) && !typeof(Object).IsAssignableFrom(type))
                return SerializationRules.StandInStructFields(type);
            return SerializationRules.SerializedFields(type);
        }

        static string JsonName(Type type, FieldInfo f)
        {
            if (IsRect(type))
            {
                var fs = SerializationRules.StandInStructFields(type);
                int i = Array.IndexOf(fs, f);
                if (i >= 0 && i < 4 && fs.Length == 4) return RectNames[i];
            }
            return f.Name;
        }

        static object GetField(Type type, FieldInfo f, object obj) => f.GetValue(obj);

        static void WriteValue(StringBuilder sb, object v, Type type, bool pretty, int level)
        {
            if (type == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (type == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (type == typeof(float)) { WriteFloat(sb, ((float)v).ToString("R", Inv)); return; }
            if (type == typeof(double)) { WriteFloat(sb, ((double)v).ToString("R", Inv)); return; }
            if (type == typeof(char)) { sb.Append(((int)(char)v).ToString(Inv)); return; }
            if (type.IsEnum) { sb.Append(Convert.ToInt64(v, Inv).ToString(Inv)); return; }
            if (type.IsPrimitive) { sb.Append(Convert.ToString(v, Inv)); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = v as Object;
                sb.Append("{\"instanceID\":").Append(o != null ? o.GetInstanceID() : 0).Append('}');
                return;
            }
            if (type.IsArray || SerializationRules.IsListType(type))
            {
                var et = SerializationRules.ElementType(type);
                var list = v as IList;
                sb.Append('[');
                int n = list?.Count ?? 0;
                for (int i = 0; i < n; i++)
                {
                    if (i > 0) sb.Append(',');
                    Indent(sb, pretty, level + 1);
                    WriteValue(sb, list[i], et, pretty, level + 1);
                }
                if (n > 0) Indent(sb, pretty, level);
                sb.Append(']');
                return;
            }
            if (level > MaxDepth) { sb.Append("{}"); return; }
            if (v == null) v = Cloner.SafeNew(type);
            WriteObject(sb, v, type, pretty, level);
        }

        static void WriteFloat(StringBuilder sb, string s)
        {
            sb.Append(s);
            if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0 && s.IndexOf('e') < 0 && s.IndexOf('N') < 0 && s.IndexOf('I') < 0) sb.Append(".0");
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", Inv));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ================= reading =================
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var root = Parse(json);
            object obj = Cloner.SafeNew(type) ?? throw new ArgumentException("Cannot create an instance of " + type.Name);
            return ApplyObject(root, obj, type, 0);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrWhiteSpace(json)) return;
            var root = Parse(json);
            var t = objectToOverwrite.GetType();
            if (t.IsValueType) throw new ArgumentException("Cannot overwrite a value type.");
            ApplyObject(root, objectToOverwrite, t, 0);
        }

        static JsonElement Parse(string json)
        {
            try
            {
                using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                var root = doc.RootElement.Clone();
                if (root.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return root;
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        static Dictionary<string, JsonElement> Members(JsonElement o)
        {
            var d = new Dictionary<string, JsonElement>();
            foreach (var p in o.EnumerateObject()) d[p.Name] = p.Value;
            return d;
        }

        static object ApplyObject(JsonElement node, object obj, Type type, int depth)
        {
            if (node.ValueKind != JsonValueKind.Object) return obj;
            var members = Members(node);
            var fields = FieldsOf(type);
            foreach (var f in fields)
            {
                if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                if (!members.TryGetValue(JsonName(type, f), out var value))
                {
                    bool found = false;
                    foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
                        if (members.TryGetValue(a.oldName, out value)) { found = true; break; }
                    if (!found) continue;
                }
                var current = f.GetValue(obj);
                if (TryConvert(value, f.FieldType, current, depth + 1, out var result)) f.SetValue(obj, result);
            }
            if (obj is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
            return obj;
        }

        static bool TryConvert(JsonElement e, Type type, object current, int depth, out object result)
        {
            result = current;
            switch (e.ValueKind)
            {
                case JsonValueKind.Null:
                    if (type == typeof(string)) { result = ""; return true; }
                    if (typeof(Object).IsAssignableFrom(type)) { result = null; return true; }
                    return false;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (type == typeof(bool)) { result = e.ValueKind == JsonValueKind.True; return true; }
                    return false;
                case JsonValueKind.Number:
                    return TryNumber(e.GetRawText(), type, out result);
                case JsonValueKind.String:
                    if (type == typeof(string)) { result = e.GetString(); return true; }
                    if (type == typeof(char)) { var s = e.GetString(); if (s.Length > 0) { result = s[0]; return true; } return false; }
                    if (type == typeof(float) || type == typeof(double))
                    {
                        var s = e.GetString();
                        if (s == "NaN" || s == "Infinity" || s == "-Infinity") return TryNumber(s, type, out result);
                    }
                    return false;
                case JsonValueKind.Array:
                    if (!type.IsArray && !SerializationRules.IsListType(type)) return false;
                    var et = SerializationRules.ElementType(type);
                    var items = new List<object>();
                    var old = current as IList;
                    int i = 0;
                    foreach (var item in e.EnumerateArray())
                    {
                        object cur = old != null && i < old.Count ? old[i] : null;
                        if (!TryConvert(item, et, cur, depth + 1, out var v)) v = DefaultOf(et);
                        items.Add(v);
                        i++;
                    }
                    if (type.IsArray)
                    {
                        var arr = Array.CreateInstance(et, items.Count);
                        for (int k = 0; k < items.Count; k++) arr.SetValue(items[k], k);
                        result = arr;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (var v in items) list.Add(v);
                        result = list;
                    }
                    return true;
                case JsonValueKind.Object:
                    if (typeof(Object).IsAssignableFrom(type))
                    {
                        // {"instanceID":n}: references are not restored; 0 means none.
                        if (e.TryGetProperty("instanceID", out var id) && id.ValueKind == JsonValueKind.Number && id.GetRawText() == "0")
                        { result = null; return true; }
                        return false;
                    }
                    if (SerializationRules.IsPlain(type) || type.IsArray || SerializationRules.IsListType(type)) return false;
                    if (depth > MaxDepth) return false;
                    object target = current ?? Cloner.SafeNew(type);
                    if (target == null) return false;
                    result = ApplyObject(e, target, type, depth);
                    return true;
            }
            return false;
        }

        static object DefaultOf(Type t) => t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : null);

        static bool TryNumber(string raw, Type type, out object result)
        {
            result = null;
            try
            {
                if (type == typeof(float)) { result = float.Parse(raw, NumberStyles.Float, Inv); return true; }
                if (type == typeof(double)) { result = double.Parse(raw, NumberStyles.Float, Inv); return true; }
                if (type == typeof(decimal)) { result = decimal.Parse(raw, NumberStyles.Float, Inv); return true; }
                Type target = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
                if (type == typeof(bool)) { result = double.Parse(raw, NumberStyles.Float, Inv) != 0; return true; }
                if (type == typeof(char)) { result = (char)long.Parse(raw, Inv); return true; }
                if (!target.IsPrimitive) return false;
                object v;
                if (target == typeof(ulong))
                    v = ulong.TryParse(raw, NumberStyles.Integer, Inv, out var ul) ? ul : (ulong)double.Parse(raw, NumberStyles.Float, Inv);
                else if (long.TryParse(raw, NumberStyles.Integer, Inv, out var l)) v = Convert.ChangeType(l, target, Inv);
                else v = Convert.ChangeType((long)double.Parse(raw, NumberStyles.Float, Inv), target, Inv);
                result = type.IsEnum ? Enum.ToObject(type, v) : v;
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }
    }
}
