using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Infrastructure.Advanced.OdbcManagement
{
    /// <summary>
    /// Describes a datasource with driver: "SQL Server", filename "SQLSRV32.dll", in the registry and in code.
    /// <para>Has convenient properties for<br/> <see cref="ServerUri"/>, <see cref="Database"/>,<br/> <see cref="DriverPath"/> and <see cref="Description"/>,</para>
    /// and provides 'assert' functionality.
    /// </summary>
    public class SqlServerDatasourceDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the descriptor object.
        /// </summary>
        public SqlServerDatasourceDescriptor(DatasourceIdentifier identifier)
        {
            // The identifier is checked before anything reads from it, so an invalid identifier
            // fails here rather than while the registry paths are built on the next lines.
            identifier.Assert();

            Identifier = identifier;
            // Registry paths are fixed at construction from the identifier; since Identifier has a
            // private setter, they cannot drift apart from it later.
            Registry = new SqlServerDatasourceRegistryDescriptor(identifier.Registry);
            // The driver file is expected in the system folder of the running machine; the path is
            // only computed here, not checked for existence, and callers may overwrite it.
            DriverPath = Path.Combine(SystemEnvironment.SystemFolder, "SQLSRV32.dll");
            // Starts empty, so AnyDefaultValues is false until something records a key that
            // received a default value.
            KeysPopulatedWithDefaultValues = new List<string>();
        }

        /// <summary>
        /// List of the Registry keys which have been populated with default values.
        /// </summary>
        public List<string> KeysPopulatedWithDefaultValues { get; protected set; }

        /// <summary>
        /// True, if items were populated with default values.
        /// </summary>
        public bool AnyDefaultValues => KeysPopulatedWithDefaultValues.Any();

        /// <summary>
        /// This descriptor contains descriptions to all datasource registry values.
        /// </summary>
        public SqlServerDatasourceRegistryDescriptor Registry { get; private set; }

        /// <summary>
        /// The identifier
        /// </summary>
        public DatasourceIdentifier Identifier { get; private set; }

        /// <summary>
        /// The label <i>Description</i> of the dialog <i>ODBC Data Source Administrator</i>.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Microsoft SQL Server ODBC driver name.
        /// </summary>
        public string DriverName => "SQL Server";

        /// <summary>
        /// Microsoft SQL Server ODBC driver path.
        /// </summary>
        public string DriverPath { get; set; }

        /// <summary>
        /// The server/URI
        /// </summary>
        public string ServerUri { get; set; }

        /// <summary>
        /// The database name
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// {Identifier} Driver: 'name'. Driver path: 'path'. Description: 'text'. Server: 'server'. Database: 'database'.
        /// </summary>
        public override string ToString()
        {
            // Description, ServerUri and Database may still be null here; string.Format prints
            // null as empty, so the text shows '' for unset values instead of throwing.
            return string.Format("{0} Driver: '{1}'. Driver path: '{2}'. Description: '{3}'. Server: '{4}'. Database: '{5}'.", Identifier, DriverName, DriverPath, Description, ServerUri, Database);
        }
    }
}
