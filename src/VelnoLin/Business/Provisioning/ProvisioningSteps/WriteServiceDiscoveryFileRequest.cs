/*
 * Holds a discovery file path, a server and a port for one action request. The constructor sets
 * them once, private setters keep them read-only afterward, and ToLogMessageInternal formats all
 * three for logging.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// The port is logged and stored as given.
    /// </summary>
    public class WriteServiceDiscoveryFileRequest : IActionRequest, IWriteServiceDiscoveryFile
    {
        public WriteServiceDiscoveryFileRequest(string discoveryFile, string server, int port)
        {
            DiscoveryFile = discoveryFile;
            Server = server;
            Port = port;
        }

        public string DiscoveryFile { get; private set; }

        public string Server { get; private set; }

        public int Port { get; private set; }

        public string ToLogMessageInternal()
        {
            // Null strings print as empty quotes. For example, server "srv" and port 1433 give
            // "Server: 'srv'. Port: '1433'."
            return string.Format("Discovery file: '{0}'. Server: '{1}'. Port: '{2}'.",
                DiscoveryFile, Server, Port);
        }
    }
}
