// Stand-in for Firebase: the sign-in (accounts:signUp, token) and realtime database (scores) REST endpoints that
// the game's Firebase client calls, on 127.0.0.1. Users, tokens and scores it issues and keeps itself, in memory.
// Run as `FirebaseServer PORT`, or start it in-process with new FirebaseServer(port).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class FirebaseServer
{
    const string ScoresPath = "/firebase_pool/scores";
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, string> userByRefreshToken = new Dictionary<string, string>();
    readonly HashSet<string> idTokens = new HashSet<string>();
    readonly HashSet<string> revokedUsers = new HashSet<string>();

    /// <summary>The database's scores object: user id to {Name, PlayerScore}; lock it to change it from outside.</summary>
    public JObject Scores { get; } = new JObject();

    public FirebaseServer(int port)
    {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        new FirebaseServer(int.Parse(args[0]));
        Console.WriteLine($"Firebase stand-in listening on http://127.0.0.1:{args[0]}");
        Thread.Sleep(Timeout.Infinite);
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context = listener.GetContext();
            int code;
            byte[] body;
            lock (Scores)
            {
                (code, JToken reply) = Answer(context.Request);
                body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            }
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    /// <summary>The user's refresh tokens answer TOKEN_EXPIRED from now on, as when the credential is no longer valid.</summary>
    public void RevokeTokens(string userId)
    {
        lock (Scores) revokedUsers.Add(userId);
    }

    static JObject Error(string message) => new JObject { ["error"] = new JObject { ["message"] = message } };

    JObject SignIn(string userId)
    {
        string idToken = Guid.NewGuid().ToString("N"), refreshToken = Guid.NewGuid().ToString("N");
        idTokens.Add(idToken);
        userByRefreshToken[refreshToken] = userId;
        return new JObject { ["userId"] = userId, ["idToken"] = idToken, ["refreshToken"] = refreshToken };
    }

    (int, JToken) Answer(HttpListenerRequest request)
    {
        string body = new StreamReader(request.InputStream).ReadToEnd();
        string path = request.Url.AbsolutePath;
        if (path == "/v1/accounts:signUp" && request.HttpMethod == "POST")
            return (200, SignIn(Guid.NewGuid().ToString("N")));
        if (path == "/v1/token" && request.HttpMethod == "POST")
        {
            string refreshToken = (string)JObject.Parse(body)["refresh_token"] ?? "";
            if (!userByRefreshToken.TryGetValue(refreshToken, out string userId))
                return (400, Error("INVALID_REFRESH_TOKEN"));
            return revokedUsers.Contains(userId) ? (400, Error("TOKEN_EXPIRED")) : (200, SignIn(userId));
        }
        if (!path.StartsWith(ScoresPath) || !path.EndsWith(".json"))
            return (404, Error("NOT_FOUND"));
        if (!idTokens.Contains(request.QueryString["access_token"] ?? ""))
            return (401, new JObject { ["error"] = "Permission denied" });
        if (request.HttpMethod == "GET")
            return (200, Scores.Count == 0 ? JValue.CreateNull() : Scores.DeepClone());
        // PATCH: the children sent replace those at the path, /scores/.json or /scores/{id}.json.
        string id = path.Substring(ScoresPath.Length).TrimStart('/');
        id = id.Substring(0, id.Length - ".json".Length);
        JObject sent = JObject.Parse(body);
        JObject target = id == "" ? Scores : (JObject)(Scores[id] ??= new JObject());
        foreach (JProperty child in sent.Properties())
            target[child.Name] = child.Value;
        return (200, sent);
    }
}
