/*
 * Extension methods that check Windows task requests: creating a task needs a name, an existing
 * program file, an account and a password, while deleting one needs only a name.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using System.IO;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class SqlServerBackupValidation
    {
        public static void Assert(this ICreateWindowsTask request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.Name, () => request.Name);
            // Unlike the other checks, this one reads the file system, so its result depends on
            // the machine running it; a null or empty path makes File.Exists return false.
            Assertion.IsTrue(File.Exists(request.ExecutingProgram), $"'{request.ExecutingProgram}' does not exist.");
            Assertion.NotNullOrWhiteSpace(request.Account, () => request.Account);
            Assertion.NotNullOrWhiteSpace(request.Password, () => request.Password);
        }

        public static void Assert(this IDeleteWindowsTask request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.Name, () => request.Name);
        }
    }
}
