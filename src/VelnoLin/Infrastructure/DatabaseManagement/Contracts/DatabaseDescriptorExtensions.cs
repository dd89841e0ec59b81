/*
 * Validates DatabaseDescriptor instances per database system, builds ADO.NET connection strings
 * from them, and reads server details out of the Server field. SqlServer and SQLite are the
 * handled systems; validation and connection-string building throw InvalidOperationException for
 * any other. The methods that parse Server or query the server call Assert first, so they fail on
 * incomplete descriptors before doing any work.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Advanced.SqlServerManagement;
using System;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class DatabaseDescriptorExtensions
    {
        /// <summary>
        /// SqlServer needs Server and Database, plus User and Password unless integrated security
        /// is on. SQLite needs only Server, which holds its data source.
        /// </summary>
        public static void Assert(this DatabaseDescriptor databaseDescriptor)
        {
            Assertion.NotNull(databaseDescriptor, () => databaseDescriptor);
            switch (databaseDescriptor.DatabaseSystem)
            {
                case DatabaseSystemName.SqlServer:
                    Assertion.NotNullOrWhiteSpace(databaseDescriptor.Server, () => databaseDescriptor.Server);
                    Assertion.NotNullOrWhiteSpace(databaseDescriptor.Database, () => databaseDescriptor.Database);
                    if (!databaseDescriptor.UseIntegratedSecurity)
                    {
                        Assertion.NotNullOrWhiteSpace(databaseDescriptor.User, () => databaseDescriptor.User);
                        Assertion.NotNullOrWhiteSpace(databaseDescriptor.Password, () => databaseDescriptor.Password);
                    }
                    break;
                case DatabaseSystemName.SQLite:
                    Assertion.NotNullOrWhiteSpace(databaseDescriptor.Server, () => databaseDescriptor.Server);
                    break;
                default:
                    throw new InvalidOperationException($"Unexpected database system: '{databaseDescriptor.DatabaseSystem}'.");
            }
        }

        /// <summary>
        /// Checks the fields before the system, so a descriptor that is both incomplete and of the
        /// wrong system fails on the field check.
        /// </summary>
        public static void Assert(this DatabaseDescriptor databaseDescriptor, DatabaseSystemName expectedDatabaseSystem)
        {
            databaseDescriptor.Assert();
            if (databaseDescriptor.DatabaseSystem != expectedDatabaseSystem)
            {
                throw new InvalidOperationException($"Invalid database descriptor. Expected database system: '{expectedDatabaseSystem}'. But actual database system is: '{databaseDescriptor.DatabaseSystem}'.");
            }
        }

        /// <summary>
        /// Trims and ignores case, so " Master " counts; a null Database gives false rather than
        /// throwing.
        /// </summary>
        public static bool IsMaster(this DatabaseDescriptor databaseDescriptor)
        {
            Assertion.NotNull(databaseDescriptor, () => databaseDescriptor);
            return string.Equals(databaseDescriptor.Database?.Trim(), "master", comparisonType: StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Does not call Assert, so missing fields reach the builder as they are.
        /// </summary>
        public static string BuildConnectionString(this DatabaseDescriptor databaseDescriptor)
        {
            Assertion.NotNull(databaseDescriptor, () => databaseDescriptor);
            switch (databaseDescriptor.DatabaseSystem)
            {
                case DatabaseSystemName.SqlServer:
                    // With integrated security, User and Password are left out even when set, so
                    // stored credentials do not appear in the string.
                    return databaseDescriptor.UseIntegratedSecurity
                        ? new SqlConnectionStringBuilder
                        {
                            IntegratedSecurity = true,
                            DataSource = databaseDescriptor.Server,
                            InitialCatalog = databaseDescriptor.Database
                        }.ConnectionString
                        : new SqlConnectionStringBuilder
                        {
                            IntegratedSecurity = false,
                            DataSource = databaseDescriptor.Server,
                            InitialCatalog = databaseDescriptor.Database,
                            UserID = databaseDescriptor.User,
                            Password = databaseDescriptor.Password
                        }.ConnectionString;
                case DatabaseSystemName.SQLite:
                    // Only the data source is carried over for SQLite.
                    return new SQLiteConnectionStringBuilder
                    {
                        DataSource = databaseDescriptor.Server
                    }.ConnectionString;
                default:
                    throw new InvalidOperationException($"Unexpected database system: '{databaseDescriptor.DatabaseSystem}'.");
            }
        }

        /// <summary>
        /// Runs the full Assert, so a SqlServer descriptor without Database or credentials is
        /// rejected even though only Server is parsed.
        /// </summary>
        public static (string ServerName, string InstanceName, int? Port) GetServerDetails(this DatabaseDescriptor databaseDescriptor)
        {
            databaseDescriptor.Assert();

            return SqlServerDataSourceParser.Parse(databaseDescriptor.Server);
        }

        /// <summary>
        /// Uses the descriptor's ToString, which masks the password.
        /// </summary>
        public static string ToLogMessage(this DatabaseDescriptor databaseDescriptor)
        {
            return databaseDescriptor != null
                ? $"Database descriptor: {databaseDescriptor}"
                : "Database descriptor: null.";
        }

        /// <summary>
        /// Asks the server for its instance name and compares it, ignoring case, with the instance
        /// name parsed from Server.
        /// </summary>
        [Obsolete("Please use the async version instead")]
        public static (
            bool IsExpectedInstance,
            string ExpectedInstanceName,
            int? ExpectedPort,
            string ExpectedServerName,
            string FoundInstanceName
            ) CheckForIsExpectedInstance(this DatabaseDescriptor databaseDescriptor, IDatabaseManagement databaseManagement, out string errorMessage)
        {
            // Outside the try, so an incomplete descriptor throws to the caller instead of being
            // turned into errorMessage.
            databaseDescriptor.Assert();

            try
            {
                // errorMessage is set here; on the success path it keeps whatever value this call
                // left in it.
                var databaseDescriptorInstanceName = databaseManagement.GetServerInstanceName(databaseDescriptor, out errorMessage);
                // Any exception raised in this block, including one from this error-message check,
                // goes to the catch below.
                ExceptionHelper.ThrowExceptionOnErrorMessage<ProvisioningException>(errorMessage,
                    message => new ProvisioningException(message), "Cannot obtain server instance name from database descriptor '{0}'.", databaseDescriptor);
                // The first parsed value becomes ExpectedServerName and the third becomes
                // ExpectedPort in the result.
                var (rawServerName, serverName, port) = SqlServerDataSourceParser.Parse(databaseDescriptor.Server);
                // The parser's second value is the instance name: it goes into ExpectedInstanceName and
                // is compared with the instance name the server reported.
                return (IsExpectedInstance: string.Equals(databaseDescriptorInstanceName, serverName, StringComparison.InvariantCultureIgnoreCase),
                    serverName, port, rawServerName, databaseDescriptorInstanceName);
            }
            catch (Exception ex)
            {
                // On failure the result is IsExpectedInstance false, empty names and a null port,
                // with the exception's log text in errorMessage.
                errorMessage = ex.ToLogMessage("Error while checking IsExpectedInstance.");
                return (false, string.Empty, default(int?), string.Empty, string.Empty);
            }
        }
    }
}
