// Stand-in for the game's HTTP server: the notice, version and server-list APIs the launcher
// posts to, and the resource files with their manifest, served from a data folder on
// http://127.0.0.1:<port>/. Usage: GameServer.exe [port] [dataFolder]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed class GameServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly int _port;
    private readonly string _dataFolder;

    public GameServer(int port, string dataFolder)
    {
        _port = port;
        _dataFolder = Path.GetFullPath(dataFolder);
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        using (var server = new GameServer(port, data))
        {
            server.Start();
            Console.WriteLine($"GameServer listening on http://127.0.0.1:{port}/ with data {server._dataFolder}");
            Task.Delay(-1).Wait();
        }
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        });
    }

    public void Dispose()
    {
        _listener.Close();
    }

    private void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        string path = request.Url.AbsolutePath;
        int status = 200;
        try
        {
            if (request.HttpMethod == "GET" && path.StartsWith("/res/"))
                status = ServeResource(context.Response, Uri.UnescapeDataString(path.Substring("/res/".Length)));
            else if (request.HttpMethod == "POST" && path.StartsWith("/api/"))
                status = ServeApi(context.Response, path, ReadBody(request));
            else
                status = WriteJson(context.Response, 404, new JObject { ["code"] = "404" });
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            status = WriteJson(context.Response, 500, new JObject { ["code"] = "500", ["msg"] = ex.Message });
        }
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.HttpMethod} {request.Url.PathAndQuery} -> {status}");
    }

    private int ServeApi(HttpListenerResponse response, string api, JObject body)
    {
        switch (api)
        {
            case "/api/sysNotice/getAllPageNotice":
                int page = (int?)body["page"] ?? 0;
                int pageSize = (int?)body["pageSize"] ?? 20;
                var items = ReadData("notices.json").Skip(page * pageSize).Take(pageSize);
                return Ok(response, new JObject { ["items"] = new JArray(items) });
            case "/api/version/checkVersion":
                var version = (JObject)ReadData("version.json");
                version["resUrl"] = version["resUrl2"] = $"http://127.0.0.1:{_port}/res";
                return Ok(response, version);
            case "/api/server/getServerList":
                var servers = ReadData("servers.json")[(string)body["channel"] ?? ""] ?? new JArray();
                return Ok(response, new JObject { ["servers"] = servers });
            default:
                return WriteJson(response, 404, new JObject { ["code"] = "404" });
        }
    }

    private int ServeResource(HttpListenerResponse response, string relativePath)
    {
        string file = Path.Combine(_dataFolder, "res", relativePath);
        if (File.Exists(file))
            return Write(response, 200, "application/octet-stream", File.ReadAllBytes(file));
        string folder = Path.GetDirectoryName(file);
        if (Regex.IsMatch(Path.GetFileName(file), @"^.+_.+\.manifest$") && Directory.Exists(folder))
            return Write(response, 200, "text/plain", Encoding.UTF8.GetBytes(BuildManifest(folder)));
        return WriteJson(response, 404, new JObject { ["code"] = "404" });
    }

    /// <summary>One line per file of the folder: name (relative, with '/'), size and MD5.</summary>
    private static string BuildManifest(string folder)
    {
        var text = new StringBuilder();
        using (var md5 = MD5.Create())
        {
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (file.EndsWith(".version", StringComparison.Ordinal))
                    continue;
                byte[] data = File.ReadAllBytes(file);
                string name = file.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                string hash = string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
                text.Append(name).Append('\t').Append(data.Length).Append('\t').Append(hash).Append('\n');
            }
        }
        return text.ToString();
    }

    private JToken ReadData(string name)
    {
        return JToken.Parse(File.ReadAllText(Path.Combine(_dataFolder, name)));
    }

    private static JObject ReadBody(HttpListenerRequest request)
    {
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            string text = reader.ReadToEnd();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }
    }

    private static int Ok(HttpListenerResponse response, JToken result)
    {
        return WriteJson(response, 200, new JObject { ["code"] = "200", ["result"] = result });
    }

    private static int WriteJson(HttpListenerResponse response, int status, JObject body)
    {
        return Write(response, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
    }

    private static int Write(HttpListenerResponse response, int status, string contentType, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
        return status;
    }
}
