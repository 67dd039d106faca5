// Stand-in for Unity: the other components of a prefab asset loaded by Resources.Load<SomeComponent>. In a Unity prefab a
// component refers to another component of the same prefab by its file id; here a reference field of the loaded
// component (a component, or an array or List of components) whose JSON value is {"$type":"Namespace.Type", ...} gets a
// component of that type added to the prefab's GameObject, filled from the same JSON object through JsonUtility (and
// its own such references in turn). A "$type" at the top of the file names the loaded component's own type, so a load
// by a base type finds it. Nothing else of the prefab format is read; other references stay as JsonUtility leaves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public sealed partial class Resources
    {
        static partial void ReadPrefabComponents(Component component, string json)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            ReadReferences(component, doc.RootElement);
        }

        /// <summary>The component type a prefab file holds: the one its top-level "$type" names (null when that is not
        /// one of the type asked), else the type asked.</summary>
        static Type PrefabComponentType(string json, Type asked)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("$type", out var name)) return asked;
            Type held = FindType(name.GetString());
            return held != null && asked.IsAssignableFrom(held) ? held : null;
        }

        static void ReadReferences(Component component, JsonElement node)
        {
            if (node.ValueKind != JsonValueKind.Object) return;
            foreach (var f in SerializationRules.SerializedFields(component.GetType()))
            {
                if (!node.TryGetProperty(f.Name, out var value)) continue;
                Type t = f.FieldType;
                if (typeof(Component).IsAssignableFrom(t))
                {
                    var c = MakeComponent(component.gameObject, value, t);
                    if (c != null) f.SetValue(component, c);
                }
                else if ((t.IsArray || SerializationRules.IsListType(t)) && typeof(Component).IsAssignableFrom(SerializationRules.ElementType(t))
                    && value.ValueKind == JsonValueKind.Array)
                {
                    Type et = SerializationRules.ElementType(t);
                    var items = new List<Component>();
                    foreach (var e in value.EnumerateArray()) items.Add(MakeComponent(component.gameObject, e, et));
                    if (!items.Exists(c => c != null)) continue;
                    IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                    for (int i = 0; i < items.Count; i++)
                        if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                    f.SetValue(component, list);
                }
            }
        }

        /// <summary>A component of the named type added to go and filled from node; null when node names no type.</summary>
        static Component MakeComponent(GameObject go, JsonElement node, Type fieldType)
        {
            if (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty("$type", out var typeName)) return null;
            Type type = FindType(typeName.GetString());
            if (type == null || !fieldType.IsAssignableFrom(type)) throw new ArgumentException("Unknown component type " + typeName.GetString() + " for " + fieldType.Name);
            var c = go.AddComponent(type);
            JsonUtility.FromJsonOverwrite(node.GetRawText(), c);
            ReadReferences(c, node);
            return c;
        }

        static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name);
                if (t != null) return t;
            }
            return null;
        }
    }
}
