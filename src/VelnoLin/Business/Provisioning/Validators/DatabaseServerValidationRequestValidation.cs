/*
 * Checks a database server validation request: it must be non-null, carry a user account list, and
 * have a valid descriptor for the master database.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Linq.Expressions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class DatabaseServerValidationRequestValidation
    {
        public static void Assert(this IDatabaseServerValidation request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request.UserAccountList, () => request.UserAccountList);
            request.MasterDatabaseDescriptor.Assert();
            // The descriptor's own Assert runs first, and then this check also requires it to
            // describe the master database.
            Assertion.IsTrue(request.MasterDatabaseDescriptor.IsMaster());
        }
    }
}
