/*
 * Finds the NHibernate driver, connection-string and dialect properties by namespace-qualified
 * XPath and either reads them into a DatabaseDescriptor or overwrites them and saves the file in
 * place. Both methods load the whole XML document, register the prefix "h" for the configuration
 * namespace and throw ConfigurationErrorsException when a needed property element is missing.
 * Neither method keeps state between calls.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement
{
    using System.Configuration;
    using System.Xml;

    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    /// Reads and rewrites the connection string, driver and dialect properties of an NHibernate
    /// configuration file, for SQL Server or SQL Server Compact; a SQLite file is read as
    /// DatabaseDescriptorReaderWriter reads it.
    /// </summary>
    public static class HibernateManagement
    {
        /// <summary>
        /// Elements must sit in this namespace, usually as the file's default xmlns; an unqualified
        /// hibernate-configuration element matches none of the XPaths below, so every lookup fails
        /// with ConfigurationErrorsException.
        /// </summary>
        private const string Xmlns = "urn:nhibernate-configuration-2.2";
        /// <summary>
        /// Property elements are matched on their exact name attribute; if a file repeats one,
        /// SelectSingleNode takes the first in document order, and only that one is read or
        /// rewritten.
        /// </summary>
        private const string XpathConnectionString = "/h:hibernate-configuration/h:session-factory/h:property[@name='connection.connection_string']";
        private const string XpathDriver = "/h:hibernate-configuration/h:session-factory/h:property[@name='connection.driver_class']";
        private const string XpathDialect = "/h:hibernate-configuration/h:session-factory/h:property[@name='dialect']";
        private const string SqlServerDriver = "NHibernate.Driver.SqlClientDriver";
        private const string SqlServerDialect = "NHibernate.Dialect.MsSql2008Dialect";
        private const string CeDriver = "NHibernate.Driver.SqlServerCeDriver";
        private const string CeDialect = "NHibernate.Dialect.MsSqlCeDialect";

        /// <summary>
        /// The driver node is looked up first, so a file missing both properties reports the
        /// driver. The file is only read, never changed.
        /// </summary>
        public static DatabaseDescriptor RetrieveDatabaseDescriptor(string configFilePath)
        {
            Assertion.NotNullOrWhiteSpace(configFilePath, () => configFilePath);
            var doc = new XmlDocument();
            doc.Load(configFilePath);
            var nsMgr = new XmlNamespaceManager(doc.NameTable);
            nsMgr.AddNamespace("h", Xmlns);

            var driverNode = doc.SelectSingleNode(XpathDriver, nsMgr);
            if (driverNode == null)
            {
                throw new ConfigurationErrorsException(string.Format("Unable to find element '{0}' with namespace '{1}' in Hibernate configuration file '{2}'.", XpathDriver, Xmlns, configFilePath));
            }
            var connectionStringNode = doc.SelectSingleNode(XpathConnectionString, nsMgr);
            if (connectionStringNode == null)
            {
                throw new ConfigurationErrorsException(string.Format("Unable to find element '{0}' with namespace '{1}' in Hibernate configuration file '{2}'.", XpathConnectionString, Xmlns, configFilePath));
            }
            var connectionString = connectionStringNode.InnerText;
            // Comparison is exact and case sensitive; any other driver name goes to the reader and
            // writer, which reads SQLite and throws for the rest.
            if (driverNode.InnerText == CeDriver)
            {
                return new DatabaseDescriptor(DatabaseSystemName.SqlServerCe, connectionString);
            }
            else if (driverNode.InnerText == SqlServerDriver)
            {
                return new DatabaseDescriptor(DatabaseSystemName.SqlServer, connectionString);
            }
            else
            {
                return new DatabaseDescriptorReaderWriter().Read(connectionString, driverNode.InnerText);
            }
        }

        /// <summary>
        /// The connection string, dialect and driver are changed in memory first, and Save runs
        /// only after all three nodes are found. If any node is missing, the exception leaves the
        /// file on disk exactly as it was.
        /// </summary>
        public static void WriteConnectionString(string configFilePath, DatabaseDescriptor databaseDescriptor)
        {
            Assertion.NotNullOrWhiteSpace(configFilePath, () => configFilePath);
            databaseDescriptor.Assert();
            var doc = new XmlDocument();
            doc.Load(configFilePath);
            var nsMgr = new XmlNamespaceManager(doc.NameTable);
            nsMgr.AddNamespace("h", Xmlns);

            var csNode = doc.SelectSingleNode(XpathConnectionString, nsMgr);
            if (csNode == null)
            {
                throw new ConfigurationErrorsException(string.Format("Unable to find element '{0}' with namespace '{1}' in Hibernate configuration file '{2}'.", XpathConnectionString, Xmlns, configFilePath));
            }
            csNode.InnerText = databaseDescriptor.BuildConnectionString();

            var dialectNode = doc.SelectSingleNode(XpathDialect, nsMgr);
            if (dialectNode == null)
            {
                throw new ConfigurationErrorsException(string.Format("Unable to find element '{0}' with namespace '{1}' in Hibernate configuration file '{2}'.", XpathDialect, Xmlns, configFilePath));
            }
            // Only SqlServer picks the SQL Server names. Every other DatabaseSystem value,
            // SqlServerCe included, gets the Compact dialect here and the Compact driver below.
            dialectNode.InnerText = databaseDescriptor.DatabaseSystem == DatabaseSystemName.SqlServer ? SqlServerDialect : CeDialect;

            var driverNode = doc.SelectSingleNode(XpathDriver, nsMgr);
            if (driverNode == null)
            {
                throw new ConfigurationErrorsException(string.Format("Unable to find element '{0}' with namespace '{1}' in Hibernate configuration file '{2}'.", XpathDriver, Xmlns, configFilePath));
            }
            driverNode.InnerText = databaseDescriptor.DatabaseSystem == DatabaseSystemName.SqlServer ? SqlServerDriver : CeDriver;

            // Save writes to the same path that was loaded, replacing the file with the
            // re-serialized document.
            doc.Save(configFilePath);
        }
    }
}
