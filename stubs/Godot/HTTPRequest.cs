// Stand-in for the Godot 3 C# API (GodotSharp): HTTPRequest. Real HTTP (HttpClient) off the main thread;
// request_completed(result, code, headers, body) is emitted from the node's own frame processing, after it is no
// longer busy. The setting GODOT_HTTP_ORIGIN sends every request to that origin, keeping path and query.
// A request that cannot connect completes with code 0 and an empty body.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Godot
{
    public class HTTPRequest : Node
    {
        const int Success = 0, CantConnect = 2;
        static readonly HttpClient Client = new HttpClient();
        Task<object[]> pending;

        public Error Request(string url, string[] customHeaders = null, bool sslValidateDomain = true,
            HTTPClient.Method method = HTTPClient.Method.Get, string requestData = "")
        {
            if (pending != null) return Error.Busy;
            string origin = Environment.GetEnvironmentVariable("GODOT_HTTP_ORIGIN");
            if (!string.IsNullOrEmpty(origin)) url = origin.TrimEnd('/') + new Uri(url).PathAndQuery;
            var message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), url);
            if (!string.IsNullOrEmpty(requestData)) message.Content = new StringContent(requestData);
            pending = Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage response = await Client.SendAsync(message);
                    string[] headers = response.Headers.Select(h => h.Key + ": " + string.Join(",", h.Value)).ToArray();
                    return new object[] { Success, (int)response.StatusCode, headers, await response.Content.ReadAsByteArrayAsync() };
                }
                catch (Exception)
                {
                    return new object[] { CantConnect, 0, new string[0], new byte[0] };
                }
            });
            return Error.Ok;
        }

        internal override void ProcessInternal(float delta)
        {
            if (pending == null || !pending.IsCompleted) return;
            object[] completed = pending.Result;
            pending = null;
            EmitSignal("request_completed", completed);
        }
    }
}
