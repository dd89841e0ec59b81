#nullable enable
#region

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

#endregion

namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// This Validation Defines rules pertaining to SQL Server Backup Share entities
    /// </summary>
    public static class SqlServerBackupShareValidation
    {

        /// <summary>
        /// Assert the validity of a <see cref="ICreateOrReplaceSqlServerBackupShare"/> object
        /// </summary>
        /// <param name="backupShare"><see cref="ICreateOrReplaceSqlServerBackupShare"/> to be validated</param>
        /// <exception cref="AssertionException">Thrown when the object is not valid</exception>
        public static void Assert(this ICreateOrReplaceSqlServerBackupShare backupShare)
        {
            // The null check on the request comes first, so the property reads below never
            // dereference null; each later check sees only a non-null request.
            Assertion.NotNull(backupShare, () => backupShare);
            // Name, description and local path must each hold a non-whitespace character, so an
            // empty or all-space description fails just like a missing share name.
            Assertion.NotNullOrWhiteSpace(backupShare.ShareName, () => backupShare.ShareName );
            Assertion.NotNullOrWhiteSpace(backupShare.ShareDescription, () => backupShare.ShareDescription);
            Assertion.NotNullOrWhiteSpace(backupShare.ShareLocalPath, () => backupShare.ShareLocalPath);
            // Both permission lists need only be non-null; an empty list passes, so a share with
            // no granted credentials is accepted here.
            Assertion.NotNull(backupShare.ShareNetCredentialDescriptors, () => backupShare.ShareNetCredentialDescriptors);
            Assertion.NotNull(backupShare.ShareNtfsCredentialDescriptors, () => backupShare.ShareNtfsCredentialDescriptors);
        }


        /// <summary>
        /// Assert the validity of a <see cref="IDeleteSqlServerBackupShare"/> object
        /// </summary>
        /// <param name="backupShare"><see cref="IDeleteSqlServerBackupShare"/> to be validated</param>
        /// <exception cref="AssertionException">Thrown when the object is not valid</exception>
        public static void Assert(this IDeleteSqlServerBackupShare backupShare)
        {
            // Deletion needs only the host and share name; the local path and permissions play no
            // part in this check.
            Assertion.NotNull(backupShare, () => backupShare);
            Assertion.NotNullOrWhiteSpace(backupShare.HostName, () => backupShare.HostName);
            Assertion.NotNullOrWhiteSpace(backupShare.ShareName, () => backupShare.ShareName);
        }
    }
}
