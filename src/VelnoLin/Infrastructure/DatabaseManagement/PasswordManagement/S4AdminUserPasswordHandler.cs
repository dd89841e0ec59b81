/*
 * Writes a new password into the FenterixUser row whose Guid equals S4AdminGuid, using an already
 * opened ServerConnection such as one from DbHelper.OpenConnection. The password is checked for
 * blankness and length before a parameterized UPDATE runs, and the affected row count confirms
 * that the user existed.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;

using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;

public abstract class S4AdminUserPasswordHandler
{
    public const int S4AdminPasswordMaxLength = 255;
    public static readonly Guid S4AdminGuid = new ("970CCDDE-2752-4FA8-B5A1-0240D98CCF8D");

    public static void SetPassword(ServerConnection connection, string password)
    {
        if (string.IsNullOrWhiteSpace(password))
        {
            throw new ArgumentException(@"Value cannot be null or whitespace.", nameof(password));
        }

        // The 255 limit matches the NVarChar parameter size below, so a longer value is rejected
        // here instead of reaching the database.
        if (password.Length > S4AdminPasswordMaxLength)
        {
            throw new ArgumentException($@"The password's length must not exceed {S4AdminPasswordMaxLength}.");
        }

        var cmd = connection.SqlConnectionObject.CreateCommand();
        cmd.CommandType = CommandType.Text;
        cmd.CommandText = "UPDATE FenterixUser SET Password=@Password WHERE Guid=@Guid";
        cmd.Parameters.Add("Password", SqlDbType.NVarChar, S4AdminPasswordMaxLength).Value = password;
        cmd.Parameters.Add("Guid", SqlDbType.UniqueIdentifier).Value = S4AdminGuid;

        var rowCount = cmd.ExecuteNonQuery();
        // Any count other than one is reported as a missing user, for example 0 when no row has
        // this Guid.
        if (rowCount != 1)
        {
            throw new UserNotFoundException(
                $@"Unable to update S4Admin user's password, because the user does not exist. Found rows: {rowCount}");
        }
    }
}
