/*
 * Composes a SQL Server address of the form name\instance, with a port appended after a comma when
 * one is given.
 */
namespace VelnoLin.Infrastructure.Advanced.SqlServerManagement
{
    public class SqlServerUriGenerator
    {
        private readonly string _serverName;
        private readonly string _serverInstance;
        private readonly int _serverPort;

        /// <summary>
        /// A port of 0 means no port is written.
        /// </summary>
        public SqlServerUriGenerator(string serverName, string serverInstance)
            : this(serverName, serverInstance, 0)
        {
        }

        public SqlServerUriGenerator(string serverName, string serverInstance, int serverPort)
        {
            _serverName = serverName;
            _serverInstance = serverInstance;
            _serverPort = serverPort;
        }

        public string GenerateServerUri()
        {
            // Any port of zero or less is left out: "host", "inst", 1433 gives host\inst,1433,
            // while port 0 gives host\inst.
            return _serverPort <= 0
                ? string.Format(@"{0}\{1}", _serverName, _serverInstance)
                : string.Format(@"{0}\{1},{2}", _serverName, _serverInstance, _serverPort);
        }
    }
}
