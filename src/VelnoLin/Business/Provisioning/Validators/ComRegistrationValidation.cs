/*
 * Checks the inputs of two COM provisioning requests before they run: that a batch file path is
 * given and exists, and that a COM application user and a non-empty application id are given, with
 * the user found on the local machine.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.DirectoryServices.AccountManagement;
using System.IO;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class ComRegistrationValidation
    {
        public static void Assert(this IComBatchExecutionOperation request)
        {
            Assertion.NotNullOrWhiteSpace(request.BatchFile, () => request.BatchFile);
            // File.Exists also gives false for a directory path or a path the process can't read,
            // so those fail here too.
            Assertion.IsTrue(File.Exists(request.BatchFile), $"{request.BatchFile} does not exist.");            
        }

        public static void Assert(this IComPrivilegesOperation request)
        {
            Assertion.NotNullOrWhiteSpace(request.ComApplicationUser, "ComApplicationUser");
            Assertion.IsTrue(request.ComApplicationId != Guid.Empty, "ComApplicationId cannot be empty.");
            // A Machine context searches only this computer's local accounts, so a domain-only
            // user is not found; the using block disposes the context after the single lookup.
            using (var pc = new PrincipalContext(ContextType.Machine))
            {
                Assertion.IsTrue(UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, request.ComApplicationUser) != null, $"{request.ComApplicationUser} does not exist.");
            }
        }
    }
}
