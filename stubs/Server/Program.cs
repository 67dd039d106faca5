// Stand-in for the servers the project's code talks to: one local HTTP program that hosts the
// analytics collector, the Laravel Passport token endpoint, the JSON entity endpoint and the
// file/bundle host on 127.0.0.1. It serves until killed.
// Usage: Server <port|0> [--settings <file>] [--analytics-out <file>] [--files <dir>] [--entities <file>]
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.StaticFiles;

namespace StubServer;

public static class Program
{
    /// <summary>Compact JSON output that keeps non-ASCII text as is.</summary>
    public static readonly JsonSerializerOptions Json = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        IncludeFields = true,
        PropertyNameCaseInsensitive = true,
        ReadCommentHandling = JsonCommentHandling.Skip,
        Converters = { new JsonStringEnumConverter() },
    };

    public static async Task<int> Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("Usage: Server <port|0> [--settings <file>] [--analytics-out <file>] [--files <dir>] [--entities <file>]");
            return 2;
        }
        string Option(string name)
        {
            int i = Array.IndexOf(args, name);
            return i > 0 && i + 1 < args.Length ? Path.GetFullPath(args[i + 1]) : null;
        }

        string settingsPath = Option("--settings") ?? Path.Combine(AppContext.BaseDirectory, "settings.json");
        Settings settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(settingsPath), Json);
        string settingsDir = Path.GetDirectoryName(settingsPath);
        string filesDir = Option("--files") ?? Path.GetFullPath(settings.filesDir, settingsDir);
        string entitiesPath = Option("--entities") ?? Path.GetFullPath(settings.entitiesFile, settingsDir);

        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        var app = builder.Build();

        app.MapMethods("/health", new[] { "GET", "HEAD" }, () => Results.Text("OK"));
        // POST too: the project's Request classes always send their form as a POST.
        app.MapMethods("/files/{**path}", new[] { "GET", "HEAD", "POST" }, (string path) => ServeFile(filesDir, path));
        var analytics = new AnalyticsCollector(settings.analytics);
        app.MapPost(settings.analytics.route, (Delegate)analytics.Handle);
        new PassportServer(settings.passport).Map(app);
        new EntityServer(entitiesPath).Map(app);

        await app.StartAsync();
        // With port 0 Kestrel picks a free one; app.Urls holds the bound address.
        var bound = new Uri(app.Urls.First());
        analytics.Open(settings.analytics.@out is { Length: > 0 } o ? Path.GetFullPath(o, settingsDir) : null, Option("--analytics-out"), bound.Port);
        Console.WriteLine($"Listening on http://127.0.0.1:{bound.Port}/");
        Console.WriteLine("Analytics out: " + analytics.OutPath);
        Console.Out.Flush();
        await app.WaitForShutdownAsync();
        return 0;
    }

    static IResult ServeFile(string root, string path)
    {
        string full = Path.GetFullPath(Path.Combine(root, path ?? ""));
        if (!full.StartsWith(Path.TrimEndingDirectorySeparator(Path.GetFullPath(root)) + Path.DirectorySeparatorChar) || !File.Exists(full))
        {
            return Results.NotFound();
        }
        if (!new FileExtensionContentTypeProvider().TryGetContentType(full, out string type))
        {
            type = "application/octet-stream";
        }
        return Results.File(full, type);
    }

    public static IResult Bad(string message)
    {
        return Results.Text(message, statusCode: 400);
    }

    /// <summary>Reads a field from a form body (urlencoded or multipart), else from the query string.</summary>
    public static async Task<string> Field(HttpContext c, string name)
    {
        if (c.Request.HasFormContentType)
        {
            var form = await c.Request.ReadFormAsync();
            if (form.TryGetValue(name, out var v))
            {
                return v.ToString();
            }
        }
        return c.Request.Query.TryGetValue(name, out var q) ? q.ToString() : null;
    }
}

/// <summary>The settings file (settings.json); relative paths in it are taken from its folder.</summary>
public class Settings
{
    public AnalyticsSettings analytics = new();
    public PassportSettings passport = new();
    public string entitiesFile = "data/entities.json";
    public string filesDir = "data/files";
}
