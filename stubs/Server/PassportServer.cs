// Stand-in for a Laravel Passport server: the password grant at POST /oauth/token against the clients
// and users of the settings file, and GET /api/user answering the user of a Bearer token it issued.
// Tokens live in memory only; refresh grants and scopes are not checked.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace StubServer;

public class PassportSettings
{
    public int expiresIn = 31536000;
    public List<PassportClient> clients = new();
    /// <summary>Users as JSON objects; "email" is the username, "password" is never sent back.</summary>
    public List<JsonObject> users = new();
}

public class PassportClient
{
    public string id;
    public string secret;
}

public class PassportServer
{
    readonly PassportSettings settings;
    readonly ConcurrentDictionary<string, JsonObject> tokens = new();

    public PassportServer(PassportSettings settings)
    {
        this.settings = settings;
    }

    public void Map(WebApplication app)
    {
        app.MapPost("/oauth/token", (Delegate)Token);
        app.MapGet("/api/user", (Delegate)User);
    }

    async Task<IResult> Token(HttpContext c)
    {
        string grant = await Program.Field(c, "grant_type");
        string clientId = await Program.Field(c, "client_id");
        string clientSecret = await Program.Field(c, "client_secret");
        string username = await Program.Field(c, "username");
        string password = await Program.Field(c, "password");

        if (grant != "password")
        {
            return Error(400, "unsupported_grant_type", "The authorization grant type is not supported by the authorization server.");
        }
        if (!settings.clients.Any(cl => cl.id == clientId && cl.secret == clientSecret))
        {
            return Error(401, "invalid_client", "Client authentication failed");
        }
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            return Error(400, "invalid_request", "The request is missing a required parameter.");
        }
        var user = settings.users.FirstOrDefault(u => (string)u["email"] == username);
        if (user == null || (string)user["password"] != password)
        {
            return Error(401, "invalid_credentials", "The user credentials were incorrect.");
        }

        string access = NewToken();
        tokens[access] = user;
        // The refresh token is never stored and only the password grant is accepted, so unlike
        // Passport a refresh grant always fails here.
        return Results.Json(new { token_type = "Bearer", expires_in = settings.expiresIn, access_token = access, refresh_token = NewToken() });
    }

    IResult User(HttpContext c)
    {
        string auth = c.Request.Headers.Authorization.ToString();
        if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7).Trim(), out var user))
        {
            return Results.Json(new { message = "Unauthenticated." }, statusCode: 401);
        }
        var reply = (JsonObject)user.DeepClone();
        reply.Remove("password");
        return Results.Text(reply.ToJsonString(Program.Json), "application/json");
    }

    static IResult Error(int status, string error, string message)
    {
        return Results.Json(new { error, message }, statusCode: status);
    }

    static string NewToken()
    {
        return Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(40));
    }
}
