// Stand-in for the analytics collector that AnalyticsSender posts to: takes the logger's form field,
// undoes its Base64 and encryption with the same settings as the app's AnalyticsConfig logger, checks
// the message is JSON and appends it as one line to the out file.
using System.Text;
using System.Text.Json;

namespace StubServer;

public class AnalyticsSettings
{
    public string route = "/analytics";
    public string paramName = "data";
    public bool encodeBase64 = true;
    public Encryption encryption = new();
    /// <summary>Out file; empty gives a file in the temp folder named after the port.</summary>
    public string @out = "";
}

/// <summary>Same algorithm as the app's Encryption: XOR with the key and the IV, each repeated.</summary>
public class Encryption
{
    public enum Method { None, Xor }

    public Method method = Method.Xor;
    public string key;
    public string iv;

    public byte[] Decrypt(byte[] bytes)
    {
        if (method != Method.Xor)
        {
            return bytes;
        }
        // An empty key or IV counts as a single zero byte, as in the app.
        byte[] k = string.IsNullOrEmpty(key) ? new byte[1] : Encoding.UTF8.GetBytes(key);
        byte[] v = string.IsNullOrEmpty(iv) ? new byte[1] : Encoding.UTF8.GetBytes(iv);
        var result = new byte[bytes.Length];
        for (int b = 0; b < bytes.Length; b++)
        {
            result[b] = (byte)(bytes[b] ^ k[b % k.Length] ^ v[b % v.Length]);
        }
        return result;
    }
}

public class AnalyticsCollector
{
    readonly AnalyticsSettings settings;
    readonly object fileLock = new();

    public string OutPath { get; private set; }

    public AnalyticsCollector(AnalyticsSettings settings)
    {
        this.settings = settings;
    }

    /// <summary>The command-line path wins over the settings one; the file is created if missing.</summary>
    public void Open(string fromSettings, string fromArgs, int port)
    {
        OutPath = fromArgs ?? fromSettings ?? Path.Combine(Path.GetTempPath(), $"stub-analytics-{port}.jsonl");
        Directory.CreateDirectory(Path.GetDirectoryName(OutPath));
        File.AppendAllText(OutPath, "");
    }

    public async Task<IResult> Handle(HttpContext c)
    {
        if (!c.Request.HasFormContentType)
        {
            return Program.Bad("Expected a form");
        }
        var form = await c.Request.ReadFormAsync();
        byte[] encrypted;
        if (settings.encodeBase64)
        {
            // A Base64 field whose text is not Base64 leaves encrypted null.
            string text = form[settings.paramName].ToString();
            encrypted = new byte[text.Length];
            encrypted = Convert.TryFromBase64String(text, encrypted, out int n) && text.Length > 0 ? encrypted[..n] : null;
        }
        else
        {
            var file = form.Files.GetFile(settings.paramName);
            encrypted = file == null ? null : await ReadAll(file);
        }
        if (encrypted == null)
        {
            return Program.Bad("Missing or bad field '" + settings.paramName + "'");
        }

        string line;
        try
        {
            string message = new UTF8Encoding(false, true).GetString(settings.encryption.Decrypt(encrypted));
            using var doc = JsonDocument.Parse(message);
            line = JsonSerializer.Serialize(doc.RootElement, Program.Json);
        }
        catch (Exception e) when (e is JsonException || e is ArgumentException)
        {
            return Program.Bad("Message is not JSON");
        }
        lock (fileLock)
        {
            File.AppendAllText(OutPath, line + "\n");
        }
        return Results.Text("OK");
    }

    static async Task<byte[]> ReadAll(IFormFile file)
    {
        using var ms = new MemoryStream();
        await file.CopyToAsync(ms);
        return ms.ToArray();
    }
}
