/*
 * Checks a SQL Server user-role check request: it must be non-null and carry a master database
 * descriptor for which IsMaster() returns true, with the descriptor null check placed before
 * IsMaster() is called.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class DatabaseServerRoleCheckerValidation
    {
        public static void Assert(this ISqlServerUserRoleCheck request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.MasterDatabaseDescriptor, () => request.MasterDatabaseDescriptor);
            Assertion.IsTrue(request.MasterDatabaseDescriptor.IsMaster());
        }
    }
}
