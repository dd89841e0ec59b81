/*
 * Repairs duplicate patient records in a database by choosing one of two SQL scripts from a
 * configured folder by the database's schema version, reading that script and running it against
 * the same database. FixDuplicatePatientsAsync drives the flow: it gets the script path from
 * GetScriptFileFullNameAsync, which asks UseLegacyRepairScriptAsync to compare the schema version
 * with DuplicatePatientsProvider's threshold. The file is read with the impersonation credentials,
 * and the strings yielded by the script execution are returned.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Infrastructure.Advanced.ShareManagement;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.Core.Credentials;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Infrastructure.Core.IO;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
    using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

    public class DuplicatePatientsAutoRepair
    {
        /// <summary>
        /// Both script file names are combined with this folder; the constructor rejects null or
        /// whitespace.
        /// </summary>
        private readonly string _duplicatePatientsScriptFolder;

        /// <summary>
        /// Passed to NetworkShareIoOperations when reading the script file.
        /// </summary>
        private readonly UserCredentials _impersonationUserCredentials;

        private readonly ILogger _logger;

        public const string DuplicatePatientsLegacySchemaFixScriptName = "RepairDuplicatePatients_LEQ_5.6.sql";

        public const string DuplicatePatientsNewerSchemaFixScriptName = "RepairDuplicatePatients_GRT_5.6.sql";

        public DuplicatePatientsAutoRepair(ILogger logger, string duplicatePatientsScriptFolder, UserCredentials impersonationUserCredentials)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));

            Assertion.NotNullOrWhiteSpace(duplicatePatientsScriptFolder, nameof(duplicatePatientsScriptFolder));

            this._duplicatePatientsScriptFolder = duplicatePatientsScriptFolder;
            this._impersonationUserCredentials = impersonationUserCredentials ?? throw new ArgumentNullException(nameof(impersonationUserCredentials));
        }

        public async Task<IEnumerable<string>> FixDuplicatePatientsAsync(DatabaseDescriptor databaseDescriptor, CancellationToken cancellationToken = default)
        {
            var scriptFileFullName = await this.GetScriptFileFullNameAsync(databaseDescriptor, cancellationToken).ConfigureAwait(false);

            // The last argument is true only when the script path is not on the local host.
            var ioOperations = new NetworkShareIoOperations(this._logger, this._impersonationUserCredentials, !LocationNameFactory.CreateValidLocationName(scriptFileFullName, false).IsOnLocalHost);

            // Reads the whole script as UTF-8 text before any SQL is run.
            var script = ioOperations.LoadFileContent(scriptFileFullName, Encoding.UTF8);

            // The connection string comes from the same descriptor that chose the script, so the
            // version check and the repair hit the same database.
            return await AsyncSqlServerDatabaseManagement.ExecuteSqlScriptAsync(databaseDescriptor.BuildConnectionString(), script, cancellationToken).ConfigureAwait(false);
        }

        private async Task<string> GetScriptFileFullNameAsync(DatabaseDescriptor databaseDescriptor, CancellationToken cancellationToken)
        {
            var useLegacyScript = await this.UseLegacyRepairScriptAsync(databaseDescriptor, cancellationToken).ConfigureAwait(false);

            // For example, a version below the threshold yields the folder path joined with the
            // legacy script's file name.
            var scriptFileName = useLegacyScript ? DuplicatePatientsLegacySchemaFixScriptName : DuplicatePatientsNewerSchemaFixScriptName;

            return Path.Combine(this._duplicatePatientsScriptFolder, scriptFileName);
        }

        private async Task<bool> UseLegacyRepairScriptAsync(DatabaseDescriptor databaseDescriptor, CancellationToken cancellationToken)
        {
            var dbSchemaVersion = await SidexisDatabaseManagement.TryGetDbSchemaVersionAsync(databaseDescriptor, cancellationToken).ConfigureAwait(false);

            // A missing version throws here, so no script is loaded or executed.
            if (dbSchemaVersion == null)
            {
                throw new ProvisioningException("Unable to obtain schema version of the Sidexis4 database from table Configuration.");
            }

            // Strict less-than: a database exactly at the threshold version gets the newer script.
            return dbSchemaVersion < DuplicatePatientsProvider.dbSchemaMinVersionWithPatientCardId;
        }
    }
}
