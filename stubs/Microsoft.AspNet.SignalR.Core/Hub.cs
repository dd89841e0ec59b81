// A stand-in for the ASP.NET SignalR 2 server, Microsoft.AspNet.SignalR.Core (served, but it does not restore here:
// it needs Microsoft.Owin.Security, which is not served, and nothing here could host it without OWIN).
// What the code calls, and what works for real: a Hub subclass calls Clients.All.<Method>(args), and
// GlobalHost.ConnectionManager.GetHubContext<THub>().Clients.All.<Method>(args) does the same from outside the hub.
// Each such call is delivered, with its method name and arguments, to every client connected to that hub (hubs are
// told apart by their class name, as a SignalR client names them in CreateHubProxy). A client connects in-process
// with Clients.Connect(handler) and leaves with Clients.Disconnect(id).
// GlobalHost.DependencyResolver.Register(hubType, activator) tells how a hub is built for a client's call.
// HubListener (HubListener.cs) serves the connections of the SignalR .NET client over HTTP, in place of the OWIN host.
// What it does not do: no groups, no caller; in-process clients get the arguments as they are (no serialization).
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

        public static DefaultDependencyResolver DependencyResolver { get; } = new DefaultDependencyResolver();
    }

    public class DefaultDependencyResolver
    {
        private readonly ConcurrentDictionary<string, Func<object>> _hubs = new ConcurrentDictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>How a hub of that class is built for each call of a client (hubs only).</summary>
        public void Register(Type serviceType, Func<object> activator) => _hubs[serviceType.Name] = activator;

        internal Hub GetHub(string hubName) => (Hub)_hubs[hubName]();
    }

    public class ConnectionManager
    {
        private readonly ConcurrentDictionary<string, IHubContext> _hubContexts = new ConcurrentDictionary<string, IHubContext>(StringComparer.OrdinalIgnoreCase);

        public IHubContext GetHubContext<THub>() where THub : Hub => GetHubContext(typeof(THub));

        internal IHubContext GetHubContext(Type hubType) => GetHubContext(hubType.Name);

        internal IHubContext GetHubContext(string hubName) => _hubContexts.GetOrAdd(hubName, _ => new HubContext());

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
