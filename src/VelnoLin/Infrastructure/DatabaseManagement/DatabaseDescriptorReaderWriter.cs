/*
 * Maps an NHibernate driver class name plus a connection string to a DatabaseDescriptor, and maps
 * a descriptor back into an NHibernate XML configuration file. Reading a file takes the
 * driver_class and connection_string property values from the session-factory section and hands
 * them to the string-based Read, which picks a builder by exact driver name. Writing loads the
 * existing file, overwrites the connection string, driver and dialect values in place, and saves
 * it. The three property elements must already exist, because none is ever created.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Configuration;
using System.Xml;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public class DatabaseDescriptorReaderWriter : IDatabaseDescriptorReader, IDatabaseDescriptorWriter
    {
        /// <summary>
        /// These are the exact driver class strings that Read matches and Write writes; Read
        /// compares with ==, so a value that differs in case or spacing is rejected.
        /// </summary>
        public const string SQLiteDriver = "NHibernate.Driver.SQLite20Driver";
        public const string SqlServerDriver = "NHibernate.Driver.SqlClientDriver";

        /// <summary>
        /// Reads the database descriptor.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="connectionDriver">The connection driver.</param>
        /// <returns></returns>
        public DatabaseDescriptor Read(string connectionString, string connectionDriver)
        {
            // The builder is chosen by an ordinal, case-sensitive comparison of the whole driver
            // name; a null driver matches neither constant and falls through to the exception.
            if (connectionDriver == SQLiteDriver)
            {
                return new SQLiteDatabaseDescriptorBuilder().PopulateByConnectionString(connectionString).Build();
            }
            if (connectionDriver == SqlServerDriver)
            {
                return new SqlServerDatabaseDescriptorBuilder().PopulateByConnectionString(connectionString).Build();
            }

            // Any driver other than the two constants ends here. Write only ever stores these two
            // values, but a hand-edited file or a direct call to this overload can supply others.
            throw new ConfigurationErrorsException("Unexpected Hibernate driver: '" + connectionDriver + "'.");
        }

        /// <summary>
        /// Reads the database descriptor.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Value cannot be null or whitespace. - filePath</exception>
        /// <exception cref="ConfigurationErrorsException">
        /// Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='connection.driver_class']' with namespace
        /// 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.
        /// or
        /// Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='connection.connection_string']' with namespace
        /// 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.
        /// </exception>
        public DatabaseDescriptor Read(string filePath)
        {
            if (String.IsNullOrWhiteSpace(filePath)) throw new ArgumentException("Value cannot be null or whitespace.", nameof(filePath));
            var document = new XmlDocument();
            document.Load(filePath);

            // The file's elements are in the NHibernate configuration namespace, so every XPath
            // step needs the 'h' prefix bound to it; unprefixed names would match no element and
            // SelectSingleNode would return null.
            var namespaceManager = new XmlNamespaceManager(document.NameTable);
            namespaceManager.AddNamespace("h", "urn:nhibernate-configuration-2.2");
            // The driver is looked up before the connection string, so a file missing both reports
            // the driver element. If a property appears more than once, SelectSingleNode returns
            // the first match.
            var connectionDriverElement = document.SelectSingleNode("/h:hibernate-configuration/h:session-factory/h:property[@name='connection.driver_class']", namespaceManager);
            if (connectionDriverElement == null)
            {
                throw new ConfigurationErrorsException("Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='connection.driver_class']' with namespace 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.");
            }
            var connectionString = document.SelectSingleNode("/h:hibernate-configuration/h:session-factory/h:property[@name='connection.connection_string']", namespaceManager);
            if (connectionString == null)
            {
                throw new ConfigurationErrorsException("Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='connection.connection_string']' with namespace 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.");
            }

            // The arguments are passed as connection string first and driver second, matching the
            // other overload. For example, a driver_class text of
            // NHibernate.Driver.SqlClientDriver routes to the SQL Server builder.
            return Read(connectionString.InnerText, connectionDriverElement.InnerText);
        }

        /// <summary>
        /// Writes the specified database descriptor.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="filePath">The file path.</param>
        /// <exception cref="ArgumentNullException">databaseDescriptor</exception>
        /// <exception cref="ArgumentException">Value cannot be null or whitespace. - filePath</exception>
        /// <exception cref="ConfigurationErrorsException">
        /// Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='connection.connection_string']' with namespace 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.
        /// or
        /// Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='dialect']' with namespace 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.
        /// or
        /// Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='connection.driver_class']' with namespace 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.
        /// or
        /// Invalid database system: {0} in Hibernate configuration file '{1}'
        /// </exception>
        public void Write(DatabaseDescriptor databaseDescriptor, string filePath)
        {
            // The argument checks and the descriptor's Assert run before the file is opened, so a
            // call rejected by these checks reads nothing from disk.
            if (databaseDescriptor == null) throw new ArgumentNullException(nameof(databaseDescriptor));
            if (String.IsNullOrWhiteSpace(filePath)) throw new ArgumentException("Value cannot be null or whitespace.", nameof(filePath));
            databaseDescriptor.Assert();
            var document = new XmlDocument();
            document.Load(filePath);

            var namespaceManager = new XmlNamespaceManager(document.NameTable);
            namespaceManager.AddNamespace("h", "urn:nhibernate-configuration-2.2");

            // All edits go to the in-memory document. The connection string is replaced before the
            // dialect and driver elements are checked, but if either is missing or the system is
            // unknown, the method throws before Save and the file on disk keeps its old contents.
            XmlNode connectionStringElement = document.SelectSingleNode("/h:hibernate-configuration/h:session-factory/h:property[@name='connection.connection_string']", namespaceManager);
            if (connectionStringElement == null)
            {
                throw new ConfigurationErrorsException("Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='connection.connection_string']' with namespace 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.");
            }

            connectionStringElement.InnerText = databaseDescriptor.BuildConnectionString();

            XmlNode dialectElement = document.SelectSingleNode("/h:hibernate-configuration/h:session-factory/h:property[@name='dialect']", namespaceManager);

            if (dialectElement == null)
            {
                throw new ConfigurationErrorsException("Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='dialect']' with namespace 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.");
            }

            var connectionDriverElement = document.SelectSingleNode("/h:hibernate-configuration/h:session-factory/h:property[@name='connection.driver_class']", namespaceManager);
            if (connectionDriverElement == null)
            {
                throw new ConfigurationErrorsException("Unable to find element '/h:hibernate-configuration/h:session-factory/h:property[@name='connection.driver_class']' with namespace 'urn:nhibernate-configuration-2.2' in Hibernate configuration file '" + filePath + "'.");
            }

            // Driver and dialect are written as a matching pair for the chosen system; for
            // example, a file switched from SQLite to SQL Server gets both the SqlClientDriver and
            // the MsSql2008Dialect values.
            DatabaseSystemName databaseSystem = databaseDescriptor.DatabaseSystem;
            if (databaseSystem == DatabaseSystemName.SqlServer)
            {
                connectionDriverElement.InnerText = SqlServerDriver;
                dialectElement.InnerText = "NHibernate.Dialect.MsSql2008Dialect";
            }
            else if (databaseSystem == DatabaseSystemName.SQLite)
            {
                connectionDriverElement.InnerText = SQLiteDriver;
                dialectElement.InnerText = "NHibernate.Dialect.SQLiteDialect";
            }
            else
            {
                // Any other DatabaseSystemName value is refused, and the message carries the enum
                // value and the file path.
                throw new ConfigurationErrorsException(string.Format("Invalid database system: {0} in Hibernate configuration file '{1}'", databaseDescriptor.DatabaseSystem, filePath));
            }

            // Save writes the whole document back over filePath, replacing the file that was
            // loaded.
            document.Save(filePath);
        }
    }
}
