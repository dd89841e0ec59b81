/*
 * Validates a client configuration migration request, stopping at the first failed assertion: the
 * tool file must exist, three paths need text, then the database descriptor is checked.
 */
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class XgClientConfigurationMigrationValidation
    {
        public static void Assert(this IXgClientConfigurationMigration request)
        {
            Assertion.NotNull(request, () => request);

            // File.Exists returns false for a null or empty path, so a missing tool value also
            // fails here.
            Assertion.IsTrue(File.Exists(request.MigrationTool), "'"+ request.MigrationTool+ "' does not exist.");
            Assertion.NotNullOrWhiteSpace(request.NewSidexisPath, () => request.NewSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.OldSidexisPath, () => request.OldSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.PdataPath, () => request.PdataPath);
            request.LegacyDatabaseDescriptor.Assert();
        }
    }
}
