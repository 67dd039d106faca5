// Stand-in for the JSON entity endpoint that JsonBasedHttpDataBaseEntityProvider asks and for the
// update replies that DataBaseUpdatesWebRequestListener applies. Entities come from a data file of the
// form {"<type>": [{"key": <JSON key>, "value": {<entity fields>}}, ...]} and are kept in memory;
// updates change the memory copy, not the file.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServer;

public class EntityServer
{
    readonly JsonObject data;

    public EntityServer(string dataPath)
    {
        data = JsonNode.Parse(File.ReadAllText(dataPath), documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
    }

    public void Map(WebApplication app)
    {
        app.MapMethods("/entities/{type}", new[] { "GET", "POST", "PUT" }, (Delegate)Items);
        app.MapPost("/entities/{type}/update", (Delegate)Update);
    }

    /// <summary>
    /// Field "keys" holds a JSON array of keys. Reply {"success": [{type, key, value}], "error":
    /// [{type, key, error}]}: value is the entity's JSON text; key is the posted key, a string key
    /// unquoted (the provider reads string keys raw), any other as JSON.
    /// </summary>
    async Task<IResult> Items(HttpContext c, string type)
    {
        var keys = Parse(await Program.Field(c, "keys")) as JsonArray;
        if (keys == null)
        {
            return Program.Bad("Field 'keys' must be a JSON array");
        }

        var success = new JsonArray();
        var error = new JsonArray();
        lock (data)
        {
            foreach (JsonNode key in keys)
            {
                string replyKey = key is JsonValue v && v.TryGetValue(out string s) ? s : Text(key);
                JsonObject entity = Find(type, key);
                if (entity != null)
                {
                    success.Add(new JsonObject { ["type"] = type, ["key"] = replyKey, ["value"] = Text(entity) });
                }
                else
                {
                    string reason = data.ContainsKey(type) ? "Not found" : "Unknown type '" + type + "'";
                    error.Add(new JsonObject { ["type"] = type, ["key"] = replyKey, ["error"] = reason });
                }
            }
        }
        return Json(new JsonObject { ["success"] = success, ["error"] = error });
    }

    /// <summary>
    /// Fields "key" (the entity's key as JSON) and "value" (a JSON object of the fields to change).
    /// Reply as DataBaseUpdateWebRequestResponse: {"response": <entity JSON text>, "items": [{type,
    /// key as JSON, value}], "log": ""}; 404 with no items for an unknown entity.
    /// </summary>
    async Task<IResult> Update(HttpContext c, string type)
    {
        JsonNode key = Parse(await Program.Field(c, "key"));
        var changes = Parse(await Program.Field(c, "value")) as JsonObject;
        if (key == null || changes == null)
        {
            return Program.Bad("Fields 'key' and 'value' must be JSON");
        }

        lock (data)
        {
            JsonObject entity = Find(type, key);
            if (entity == null)
            {
                return Json(new JsonObject { ["response"] = "", ["items"] = new JsonArray(), ["log"] = "Not found" }, 404);
            }
            foreach (var (name, value) in changes.ToList())
            {
                entity[name] = value?.DeepClone();
            }
            var item = new JsonObject { ["type"] = type, ["key"] = Text(key), ["value"] = Text(entity) };
            return Json(new JsonObject { ["response"] = Text(entity), ["items"] = new JsonArray(item), ["log"] = "" });
        }
    }

    static JsonNode Parse(string text)
    {
        try
        {
            return JsonNode.Parse(text ?? "");
        }
        catch (JsonException)
        {
            return null;
        }
    }

    JsonObject Find(string type, JsonNode key)
    {
        string wanted = Canonical(key);
        return (data[type] as JsonArray)?.FirstOrDefault(e => Canonical(e["key"]) == wanted)?["value"] as JsonObject;
    }

    /// <summary>Compact JSON with object members sorted, so equal keys compare equal as text.</summary>
    static string Canonical(JsonNode node)
    {
        return node switch
        {
            JsonObject o => "{" + string.Join(",", o.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => Text(JsonValue.Create(p.Key)) + ":" + Canonical(p.Value))) + "}",
            JsonArray a => "[" + string.Join(",", a.Select(Canonical)) + "]",
            _ => Text(node),
        };
    }

    static string Text(JsonNode node)
    {
        return node == null ? "null" : node.ToJsonString(Program.Json);
    }

    static IResult Json(JsonObject reply, int status = 200)
    {
        return Results.Text(Text(reply), "application/json", statusCode: status);
    }
}
