/*
 * Validates a SQL Server login adjustment request through the Assertion helpers. The request must
 * carry a valid descriptor that denotes the master database, a non-blank default owner, and
 * non-null recreate and drop lists. Each recreate account is checked by the SqlServerAccount
 * overload below, and each drop entry must be a non-blank login name.
 */
using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Validators;

public static class SqlServerLoginAdjustmentValidation
{
    public static void Assert(this ISqlServerLoginAdjustment sqlServerLoginAdjustment)
    {
        Assertion.NotNull(sqlServerLoginAdjustment, () => sqlServerLoginAdjustment);
        // The descriptor's own checks run before the IsMaster test.
        sqlServerLoginAdjustment.MasterDatabaseDescriptor.Assert();
        Assertion.IsTrue(sqlServerLoginAdjustment.MasterDatabaseDescriptor.IsMaster());
        Assertion.NotNullOrWhiteSpace(sqlServerLoginAdjustment.DefaultDatabaseOwner, nameof(sqlServerLoginAdjustment.DefaultDatabaseOwner));
        Assertion.NotNull(sqlServerLoginAdjustment.ReCreateSqlServerAccounts, nameof(sqlServerLoginAdjustment.ReCreateSqlServerAccounts));

        // An empty recreate list passes with no per-account checks.
        foreach (var sqlServerAccount in sqlServerLoginAdjustment.ReCreateSqlServerAccounts)
        {
            sqlServerAccount.Assert();
        }

        Assertion.NotNull(sqlServerLoginAdjustment.DropSqlServerAccounts, nameof(sqlServerLoginAdjustment.DropSqlServerAccounts));

        foreach (string dropSqlServerAccount in sqlServerLoginAdjustment.DropSqlServerAccounts)
        {
            Assertion.NotNullOrWhiteSpace(dropSqlServerAccount, nameof(dropSqlServerAccount));
        }
    }

    public static void Assert(this SqlServerAccount sqlServerAccount)
    {
        Assertion.NotNull(sqlServerAccount, nameof(sqlServerAccount));
        // The login name is checked here, before the backslash test below reads it.
        Assertion.NotNullOrWhiteSpace(sqlServerAccount.LoginName, nameof(sqlServerAccount.LoginName));

        // Logins with a ’\’ (backslash) denote a Windows login.  Ignore the password in this case.
        if (sqlServerAccount.LoginName.Contains("\\"))
        {
            return;
        }

        Assertion.NotNullOrWhiteSpace(sqlServerAccount.Password, nameof(sqlServerAccount.Password));
    }
}
