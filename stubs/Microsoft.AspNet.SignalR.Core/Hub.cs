// A stand-in for the ASP.NET SignalR 2 server, Microsoft.AspNet.SignalR.Core (served, but it does not restore here:
// it needs Microsoft.Owin.Security, which is not served, and nothing here could host it without OWIN).
// What the code calls, and what works for real: a Hub subclass calls Clients.All.<Method>(args), and
// GlobalHost.ConnectionManager.GetHubContext<THub>().Clients.All.<Method>(args) does the same from outside the hub.
// Each such call is delivered, with its method name and arguments, to every client connected to that hub (hubs are
// told apart by their class name, as a SignalR client names them in CreateHubProxy). A client connects in-process
// with Clients.Connect(handler) and leaves with Clients.Disconnect(id).
// What it does not do: there is no HTTP host and no transport (nothing in the code maps SignalR onto OWIN), so the
// SignalR .NET client cannot reach it; no groups, no caller, no calls from clients to hub methods, no serialization
// (arguments are handed over as they are).
using System;
using System.Collections.Concurrent;
using System.Dynamic;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub
    {
        private HubConnectionContext _clients;

        /// <summary>The clients connected to this hub's class.</summary>
        public HubConnectionContext Clients => _clients ?? (_clients = GlobalHost.ConnectionManager.GetHubContext(GetType()).Clients);
    }

    public static class GlobalHost
    {
        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    public class ConnectionManager
    {
        private readonly ConcurrentDictionary<string, IHubContext> _hubContexts = new ConcurrentDictionary<string, IHubContext>();

        public IHubContext GetHubContext<THub>() where THub : Hub => GetHubContext(typeof(THub));

        internal IHubContext GetHubContext(Type hubType) => _hubContexts.GetOrAdd(hubType.Name, _ => new HubContext());

        private sealed class HubContext : IHubContext
        {
            public HubConnectionContext Clients { get; } = new HubConnectionContext();
        }
    }

    public interface IHubContext
    {
        HubConnectionContext Clients { get; }
    }

    public class HubConnectionContext
    {
        private readonly ConcurrentDictionary<string, Action<string, object[]>> _connections = new ConcurrentDictionary<string, Action<string, object[]>>();

        public HubConnectionContext()
        {
            All = new AllClients(this);
        }

        /// <summary>A call of any method on it reaches every connected client.</summary>
        public dynamic All { get; }

        /// <summary>Connects a client; it receives each call's method name and arguments. Returns the connection id.</summary>
        public string Connect(Action<string, object[]> client)
        {
            var connectionId = Guid.NewGuid().ToString();
            _connections[connectionId] = client;
            return connectionId;
        }

        public void Disconnect(string connectionId) => _connections.TryRemove(connectionId, out _);

        private sealed class AllClients : DynamicObject
        {
            private readonly HubConnectionContext _context;

            public AllClients(HubConnectionContext context)
            {
                _context = context;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                foreach (var client in _context._connections.Values)
                {
                    client(binder.Name, args);
                }

                result = null;
                return true;
            }
        }
    }
}
