/*
 * Carries what a step needs to run a SQL script against a legacy database: a master and a target
 * database descriptor, the script file, the SQL Server instance name and the database name. Assert
 * checks the request for null and checks the master descriptor against SQL Server. It requires the
 * three strings to be non-blank. It does not validate the target descriptor.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class PopulateLegacyDatabaseRequest : IActionRequest, IRequest, IPopulateLegacyDatabase
    {
        public PopulateLegacyDatabaseRequest(
            DatabaseDescriptor masterDatabaseDescriptor,
            DatabaseDescriptor targetDatabaseDescriptor,
            string scriptFilePathAndName,
            string fullyQualifiedInstanceName,
            string database)
        {
            this.MasterDatabaseDescriptor = masterDatabaseDescriptor;
            this.TargetDatabaseDescriptor = targetDatabaseDescriptor;
            this.ScriptFilePathAndName = scriptFilePathAndName;
            this.FullyQualifiedInstanceName = fullyQualifiedInstanceName;
            this.Database = database;
        }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; private set; }

        public DatabaseDescriptor TargetDatabaseDescriptor { get; private set; }

        public string ScriptFilePathAndName { get; private set; }

        public string FullyQualifiedInstanceName { get; private set; }

        public string Database { get; private set; }

        public string ToLogMessageInternal()
        {
            // Only the master descriptor appears, formatted by its own ToString;
            // TargetDatabaseDescriptor is not logged.
            return $"{MasterDatabaseDescriptor}. Sript file: '{this.ScriptFilePathAndName}'. SQL Server instance: '{this.FullyQualifiedInstanceName}'. Database: '{this.Database}'.";
        }
    }

    public static class PopulateLegacyDatabaseRequestExtensions
    {
        public static void Assert(this PopulateLegacyDatabaseRequest request)
        {
            Assertion.NotNull(request, () => request);
            // The master descriptor is checked with DatabaseSystemName.SqlServer passed as the
            // expected database system.
            DatabaseDescriptorExtensions.Assert(request.MasterDatabaseDescriptor, DatabaseSystemName.SqlServer);
            // The script path gets only a blank check here; no File.Exists test confirms that the
            // script is on disk.
            Assertion.NotNullOrWhiteSpace(request.ScriptFilePathAndName, () => request.ScriptFilePathAndName);
            Assertion.NotNullOrWhiteSpace(request.FullyQualifiedInstanceName, () => request.FullyQualifiedInstanceName);
            // The database name is checked separately from the descriptors, so it must be supplied
            // even when a descriptor also names a database.
            Assertion.NotNullOrWhiteSpace(request.Database, () => request.Database);
        }
    }
}
