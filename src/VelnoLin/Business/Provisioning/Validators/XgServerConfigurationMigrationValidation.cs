/*
 * Validates a configuration migration request: the request must exist, its migration tool must be
 * an existing file, and both paths and both database credentials must be non-blank.
 */
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class XgServerConfigurationMigrationValidation
    {
        public static void Assert(this IXgServerConfigurationMigration request)
        {
            Assertion.NotNull(request, () => request);

            // File.Exists returns false for a null or empty path, so a missing tool setting also
            // fails here.
            Assertion.IsTrue(File.Exists(request.MigrationTool), "'" + request.MigrationTool + "' does not exist.");
            Assertion.NotNullOrWhiteSpace(request.NewSidexisPath, () => request.NewSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.OldSidexisPath, () => request.OldSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.XgDatabaseUser, () => request.XgDatabaseUser);
            Assertion.NotNullOrWhiteSpace(request.XgDatabasePassword, () => request.XgDatabasePassword);
        }
    }
}
