/*
 * Immutable request for writing a service discovery file: it records the file path plus a server
 * name and port, returns them through IWriteServiceDiscoveryFile, and formats its log text via
 * that interface.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class WriteServiceDiscoveryFileRequest : IActionRequest, IWriteServiceDiscoveryFile
    {
        private readonly string discoveryFile;
        private readonly string server;
        /// <summary>
        /// The port is a plain int with no range check, so a value outside 0 to 65535 is passed on
        /// unchanged.
        /// </summary>
        private readonly int port;

        public WriteServiceDiscoveryFileRequest(string discoveryFile, string server, int port)
        {
            this.discoveryFile = discoveryFile;
            this.server = server;
            this.port = port;
        }

        public string DiscoveryFile
        {
            get { return discoveryFile; }
        }

        public string Server
        {
            get { return server; }
        }

        public int Port
        {
            get { return port; }
        }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IWriteServiceDiscoveryFile)this);
        }
    }
}
