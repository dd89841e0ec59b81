// Part of the stand-in for the ASP.NET SignalR 2 server (see Hub.cs): in place of the OWIN host and MapSignalR, which
// are not served here, HubListener serves the hubs' connections over HTTP on an HttpListener, with the long-polling
// transport of the SignalR 2 protocol as the SignalR .NET client speaks it (negotiate, connect, start, poll, send,
// abort; it refuses the other transports, so that the client's automatic transport falls back to long polling).
// What a hub's Clients.All.<Method>(args) sends reaches each connection's next poll; a client's hub call (send) runs
// the hub's public method of that name on a hub that GlobalHost.DependencyResolver builds. No keep-alive, no
// reconnect of a lost connection, no groups, no hub method results but the call's end.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    public sealed class HubListener : IDisposable
    {
        private static readonly TimeSpan PollTimeout = TimeSpan.FromSeconds(20);
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, (BlockingCollection<JObject> Messages, List<(string Hub, string Connection)> Hubs)> _connections =
            new ConcurrentDictionary<string, (BlockingCollection<JObject>, List<(string, string)>)>();

        /// <param name="url">The address whose "signalr/" the clients reach (a HubConnection's URL), ending with a slash.</param>
        public HubListener(string url)
        {
            _listener.Prefixes.Add(url + "signalr/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    try
                    {
                        var context = await _listener.GetContextAsync().ConfigureAwait(false);
                        var _ = Task.Run(() => Serve(context));
                    }
                    catch (Exception) when (!_listener.IsListening)
                    {
                        return;
                    }
                    catch (HttpListenerException)
                    {
                    }
                }
            });
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }

            _listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                var query = context.Request.QueryString;
                var token = query["connectionToken"];
                var answer = Answer(context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last(), query["transport"], token, query["connectionData"],
                    token != null && _connections.TryGetValue(token, out var connection) ? connection.Messages : null, context.Request);
                var body = Encoding.UTF8.GetBytes(answer?.ToString(Formatting.None) ?? string.Empty);
                context.Response.StatusCode = answer == null ? 400 : 200;
                context.Response.ContentType = "application/json; charset=UTF-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        private JObject Answer(string command, string transport, string token, string connectionData, BlockingCollection<JObject> messages, HttpListenerRequest request)
        {
            if (command == "negotiate")
            {
                var connectionId = Connect(connectionData);
                return new JObject
                {
                    ["Url"] = "/signalr", ["ConnectionToken"] = connectionId, ["ConnectionId"] = connectionId, ["KeepAliveTimeout"] = null,
                    ["DisconnectTimeout"] = 30.0, ["ConnectionTimeout"] = PollTimeout.TotalSeconds, ["TryWebSockets"] = false, ["ProtocolVersion"] = "2.1",
                    ["TransportConnectTimeout"] = 5.0, ["LongPollDelay"] = 0.0
                };
            }

            if (messages == null || transport != "longPolling")
            {
                return null;
            }

            switch (command)
            {
                case "connect":
                    return new JObject { ["C"] = "0", ["S"] = 1, ["M"] = new JArray() };
                case "start":
                    return new JObject { ["Response"] = "started" };
                case "poll":
                    var polled = new JArray();
                    if (messages.TryTake(out var first, PollTimeout))
                    {
                        polled.Add(first);
                        while (messages.TryTake(out var next))
                        {
                            polled.Add(next);
                        }
                    }

                    return new JObject { ["C"] = "0", ["M"] = polled };
                case "send":
                    string form;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        form = reader.ReadToEnd();
                    }

                    var call = JObject.Parse(HttpUtility.ParseQueryString(form)["data"]);
                    Invoke((string)call["H"], (string)call["M"], (JArray)call["A"]);
                    return new JObject { ["I"] = call["I"] };
                case "abort":
                    Disconnect(token);
                    return new JObject();
                default:
                    return null;
            }
        }

        /// <summary>Connects a new connection to each hub that the client names; the calls of their clients wait for its polls.</summary>
        private string Connect(string connectionData)
        {
            var messages = new BlockingCollection<JObject>();
            var hubs = JArray.Parse(connectionData ?? "[]").Select(hub => (string)hub["Name"]).ToList();
            var connections = hubs.Select(hub => (hub, GlobalHost.ConnectionManager.GetHubContext(hub).Clients.Connect((method, args) =>
                messages.Add(new JObject { ["H"] = hub, ["M"] = method, ["A"] = JArray.FromObject(args) })))).ToList();
            var token = Guid.NewGuid().ToString();
            _connections[token] = (messages, connections);
            return token;
        }

        private void Disconnect(string token)
        {
            if (_connections.TryRemove(token, out var connection))
            {
                connection.Hubs.ForEach(hub => GlobalHost.ConnectionManager.GetHubContext(hub.Hub).Clients.Disconnect(hub.Connection));
            }
        }

        /// <summary>Runs the hub's public method of that name, on a hub that the dependency resolver builds, with the call's arguments.</summary>
        private static void Invoke(string hubName, string methodName, JArray args)
        {
            var hub = GlobalHost.DependencyResolver.GetHub(hubName);
            var method = hub.GetType().GetMethods().Single(candidate => string.Equals(candidate.Name, methodName, StringComparison.OrdinalIgnoreCase)
                && candidate.DeclaringType != typeof(Hub) && candidate.GetParameters().Length == args.Count);
            method.Invoke(hub, method.GetParameters().Select((parameter, index) => args[index].ToObject(parameter.ParameterType)).ToArray());
        }
    }
}
