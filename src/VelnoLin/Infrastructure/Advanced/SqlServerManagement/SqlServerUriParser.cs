/*
 * Splits a name\instance[,port] address into its parts once, in the constructor, and exposes them
 * through read-only properties. Blank input or input that doesn't match leaves empty name and
 * instance and port 0.
 */
namespace VelnoLin.Infrastructure.Advanced.SqlServerManagement
{
    public class SqlServerUriParser
    {
        private int _serverPort;

        public string Server { get; private set; }
        
        public SqlServerUriParser(string server)
        {
            Server = server;

            // Parse has to run after Server is set, because it reads it.
            Parse();
        }

        private void Parse()
        {
            ServerName = string.Empty;
            ServerInstance = string.Empty;
            ServerPort = 0;

            if (string.IsNullOrWhiteSpace(Server)) return;

            // Only the start is anchored, so trailing text is ignored. Input without a backslash
            // fails. The instance runs up to the first comma, so spaces before the comma stay in
            // it.
            var regex = new System.Text
                .RegularExpressions
                .Regex(@"^(?<SERVER_NAME>[^\\]+)\\(?<SERVER_INSTANCE>[^,]+)\s*(,\s*(?<SERVER_PORT>\d+))?");

            var result = regex.Match(Server);

            if (!result.Success) return;

            ServerName = result.Groups["SERVER_NAME"].Value;
            ServerInstance = result.Groups["SERVER_INSTANCE"].Value;

            // A missing port group, or digits too large for int, leave the port at 0.
            int.TryParse(result.Groups["SERVER_PORT"].Value, out _serverPort);
        }

        public int ServerPort
        {
            get { return _serverPort; }
            private set { _serverPort = value; }
        }

        public string ServerInstance { get; private set; }

        public string ServerName { get; private set; }
    }
}
