/*
 * Checks a database population request field by field, passing descriptor and version checks to
 * their own Assert extensions.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class PopulateDatabaseRequestExtensions
    {
        public static void Assert(this IPopulateDatabase request)
        {
            // This runs first so that the member accesses below are never made on a null request.
            Assertion.NotNull(request, () => request);
            // Both descriptors are checked against SQL Server as the required database system.
            request.MasterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            request.TargetDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            request.TargetVersion.Assert();
            // The null check must come before ForEach, which cannot run on a null collection; an
            // empty collection runs no per-version checks.
            Assertion.NotNull(request.SupportedVersions, () => request.SupportedVersions);
            request.SupportedVersions.ForEach(v => v.Assert());
            // Whitespace-only values fail here, unlike the NotNullOrEmpty checks used for the
            // import request.
            Assertion.NotNullOrWhiteSpace(request.ScriptFilePath, () => request.ScriptFilePath);
            Assertion.NotNullOrWhiteSpace(request.FullyQualifiedInstanceName, () => request.FullyQualifiedInstanceName);
            Assertion.NotNullOrWhiteSpace(request.Database, () => request.Database);
        }
    }
}
