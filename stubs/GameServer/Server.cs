// Stand-in for Road Smash's game server: HTTP on 127.0.0.1, the signed envelope, the cache tops and the admin calls.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer;

public static partial class Server
{
    // checktrans answers true only while a test says purchases are paid; Start clears it
    public static bool Paid = false;

    // The server's clock (UTC): tests may move it to reach another day or week
    public static Func<DateTime> Clock = () => DateTime.UtcNow;

    // Told each request: the program prints them
    public static Action<string> Log;

    public static int Port { get; private set; }

    public static string Url => "http://127.0.0.1:" + Port;

    private static readonly object sync = new object();
    private static readonly JsonSerializerOptions output = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly JsonSerializerOptions storage = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

    private static HttpListener listener;
    private static State state = new State();
    private static string stateFile;
    private static string lastCommand;

    // Listens on 127.0.0.1 (port 0: a free one) and returns the port; stateFile keeps the data between runs,
    // newsFile the news a fresh server starts with (a JSON object or an array of them)
    public static int Start(int port = 0, string stateFile = null, string newsFile = null)
    {
        Stop();
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        lock (sync)
        {
            Server.stateFile = stateFile;
            state = stateFile != null && File.Exists(stateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), storage) : new State();
            JsonNode news = newsFile != null && state.news.Count == 0 ? JsonNode.Parse(File.ReadAllText(newsFile)) : null;
            if (news is JsonObject item) state.news.Add(item);
            if (news is JsonArray items) foreach (JsonNode n in items) state.news.Add(n.DeepClone() as JsonObject);
            waiting.Clear();
            seen.Clear();
            Paid = false;
        }

        var l = new HttpListener();
        l.Prefixes.Add("http://127.0.0.1:" + port + "/");
        l.Start();
        listener = l;
        Port = port;
        new Thread(() => Loop(l)) { IsBackground = true, Name = "GameServer" }.Start();
        return port;
    }

    public static void Stop()
    {
        HttpListener l = listener;
        listener = null;
        if (l != null) l.Close();
    }

    // The admin calls, which the game never sends: as POST /admin/<name> with a JSON body or from a test
    public static void AddNews(string title, string text, string buttonCaption = "", string buttonLink = "")
    {
        Post("news", new JsonObject { ["title"] = title, ["text"] = text, ["buttonCaption"] = buttonCaption, ["buttonLink"] = buttonLink });
    }

    // An award (atype 0 cash, 1 gold, 2 a car id) the user gets with his next register or checkawards
    public static void GrantAward(string uid, int atype, int value)
    {
        Post("award", new JsonObject { ["uid"] = uid, ["atype"] = atype, ["value"] = value });
    }

    public static void AddOffer(int id, string text, string dialog, string link)
    {
        Post("offer", new JsonObject { ["id"] = id, ["text"] = text, ["dialog"] = dialog, ["link"] = link });
    }

    public static void SetCheater(string uid, bool cheater)
    {
        Post("cheater", new JsonObject { ["uid"] = uid, ["cheater"] = cheater });
    }

    private static void Post(string name, JsonObject body)
    {
        lock (sync)
        {
            Admin(name, body);
            Save();
        }
    }

    public static string Md5(string text)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    // The JSON of the envelope md5(base64 + salt) \n build \n base64(json); null when its hash is wrong
    public static JsonObject Unsign(string body)
    {
        string[] lines = body.Split('\n');
        if (lines.Length != 3 || !int.TryParse(lines[1].Trim(), out _)) return null;
        string b64 = lines[2].Trim();
        var bytes = new byte[b64.Length];
        if (Md5(b64 + "REQUEST_SIGN_SALT") != lines[0].Trim().ToLowerInvariant() || !Convert.TryFromBase64String(b64, bytes, out int length)) return null;
        string json = Encoding.UTF8.GetString(bytes, 0, length);
        return Parse(json) ?? Parse(Repair(json));
    }

    private static JsonObject Parse(string json)
    {
        try
        {
            return JsonNode.Parse(json ?? string.Empty) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    // The client quotes values without escaping them (NSController.GetStringFromArgs, UserData.Data.Serialize):
    // a quoted value that holds JSON is read to its closing bracket and escaped
    private static string Repair(string text)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            int end = text[i] == '"' && i + 1 < text.Length && "{[".IndexOf(text[i + 1]) >= 0 ? Balanced(text, i + 1) : -1;
            if (end > 0 && end < text.Length && text[end] == '"')
            {
                sb.Append(JsonValue.Create(text.Substring(i + 1, end - i - 1)).ToJsonString());
                i = end;
            }
            else sb.Append(text[i]);
        }
        return sb.ToString();
    }

    // The index after the bracket that closes the one at start, or -1
    private static int Balanced(string text, int start)
    {
        int depth = 0;
        bool quoted = false;
        for (int i = start; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '\\') i++;
                else if (c == '"') quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == '{' || c == '[') depth++;
            else if ((c == '}' || c == ']') && --depth == 0) return i + 1;
        }
        return -1;
    }

    private static void Loop(HttpListener l)
    {
        while (l.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = l.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    private static void Handle(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            bool post = context.Request.HttpMethod == "POST";
            int status = 200;
            JsonNode reply;
            lock (sync)
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                reply = Route(path, body, post, ref status);
                Log?.Invoke(status + " " + path + (lastCommand != null ? " " + lastCommand : string.Empty));
                lastCommand = null;
                if (status == 200 && post) Save();
            }
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            string text = reply is JsonValue value ? value.GetValue<string>() : reply?.ToJsonString(output);
            response.Close(Encoding.UTF8.GetBytes(text ?? string.Empty), false);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GameServer: " + e.Message);
            response.Abort();
        }
    }

    private static JsonNode Route(string path, string body, bool post, ref int status)
    {
        string[] parts = path.Split('/');
        if (parts[0] == "cache" && parts.Length >= 5 && parts[1] == "leaderboard")
        {
            int period = parts[2] == "daily" ? 1 : parts[2] == "weekly" ? 2 : 0;
            string key = Uri.UnescapeDataString(string.Join("/", parts, 3, parts.Length - 4));
            return CacheTops(key, period, League(parts[parts.Length - 1]));
        }
        // the studio's site: the new-user window offers its invite code part while this answers OK
        if (path == "rs2/invitecode") return JsonValue.Create("OK");
        if (parts[0] == "admin" && parts.Length == 2)
        {
            JsonNode done = Admin(parts[1], Parse(body) ?? new JsonObject());
            if (done == null) status = 404;
            return done;
        }

        JsonObject req = post ? Unsign(body) : null;
        if (req == null)
        {
            // A bad hash or no envelope: refused, so the client counts it as failed and sends it again later
            status = post && (path == "splitter" || path == "data" || path == "leaderboard") ? 403 : 404;
            return null;
        }

        if (path == "splitter")
        {
            if (Text(req["gameId"]) != "roadsmash") return new JsonObject();
            return new JsonObject { ["DURL"] = Url + "/data" };
        }
        if (path == "data" || path == "leaderboard")
        {
            JsonNode reply = Command(Text(req["cmd"]), req);
            if (reply == null) status = 400;
            return reply;
        }
        status = 404;
        return null;
    }

    private static JsonNode Admin(string name, JsonObject body)
    {
        Account acc = body["uid"] != null ? state.ByUid(Text(body["uid"])) ?? state.Create(Text(body["uid"]), Clock()) : null;
        if (name == "state") return JsonNode.Parse(JsonSerializer.Serialize(state, storage));
        if (name == "news") state.news.Add(body);
        else if (name == "offer") state.offers.Add(body);
        else if (name == "award" && acc != null) acc.awards.Add(new JsonObject { ["atype"] = Int(body["atype"]), ["value"] = Int(body["value"]) });
        else if (name == "cheater" && acc != null) acc.cheater = Bool(body["cheater"]);
        else return null;
        return new JsonObject { ["result"] = true };
    }

    private static void Save()
    {
        if (stateFile != null) File.WriteAllText(stateFile, JsonSerializer.Serialize(state, storage));
    }

    // A field as text: strings as they are, anything else as JSON
    private static string Text(JsonNode n)
    {
        if (n == null) return string.Empty;
        if (n is JsonValue v && v.TryGetValue(out string s)) return s;
        return n.ToJsonString();
    }

    private static int Int(JsonNode n)
    {
        int.TryParse(Text(n), out int i);
        return i;
    }

    private static bool Bool(JsonNode n)
    {
        string s = Text(n).ToLowerInvariant();
        return s == "true" || s == "1";
    }

    private static int League(string s)
    {
        return int.TryParse(s, out int league) && league >= 1 && league <= 10 ? league : 10;
    }
}
