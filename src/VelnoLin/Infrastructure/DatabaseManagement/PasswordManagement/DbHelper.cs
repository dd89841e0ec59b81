/*
 * Uses SQL Server Management Objects to test a connection string, check whether the current
 * Windows account holds the sysadmin role, and change a login's password. The public methods take
 * a ServerConnection, usually opened by OpenConnection, and wrap it in a Server. The private
 * extensions GetUserByName, IsUserSysAdmin and SetUserPassword then find the Login and act on it.
 * They throw, rather than return false, when a login is missing or of the wrong type.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;

using System;
using System.Data.SqlClient;
using System.Security.Principal;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;

/// <summary>
/// Basic database <see cref="DbHelper"/>.
/// </summary>
public static class DbHelper
{
    /// <summary>
    /// Сheck SQL user credentials on target server
    /// </summary>
    /// <returns>True if success</returns>
    public static bool CheckSqlCredentials(string connectionString, ILogger logger = null)
    {
        // Every failure is logged when a logger is given and turned into false. This includes the
        // ArgumentException for a blank string and any open or login error.
        try
        {
            var conn = OpenConnection(connectionString);

            try
            {
                return conn is { IsOpen: true };
            }
            finally
            {
                // The underlying SqlConnection is disposed in this finally block, so a credential
                // check does not leave its connection open.
                conn?.SqlConnectionObject?.Dispose();
            }
        }
        catch (Exception e)
        {
            logger?.Error("Error occurred, while checking SQL user credentials. " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Returns true if the user, under whom the program is running, is a member of the sysadmin group.
    /// Checks only working under a windows account
    /// </summary>
    /// <param name="connection">SQL Server instance connection params </param>
    /// <returns></returns>
    public static bool IsCurrentWindowsUserAnSqlSysAdmin(ServerConnection connection)
    {
        var userName = GetCurrentWindowsUserName();
        var user = new Server(connection).GetUserByName(userName);

        if (user == null)
        {
            throw new UserNotFoundException($"The user with identity {userName} was not found!");
        }

        // A login that exists but is not a Windows login makes this throw
        // UnauthorizedAccessException instead of returning false.
        return user.IsUserSysAdmin();
    }

    /// <summary>
    /// Set password for user
    /// </summary>
    /// <param name="connection">SQL Server instance connection params </param>
    /// <param name="userName">SQL user to set password</param>
    /// <param name="password">New SQL user password</param>
    public static void SetSqlUserPassword(ServerConnection connection, string userName, string password)
    {
        var user = new Server(connection).GetUserByName(userName);

        if (user == null)
        {
            throw new UserNotFoundException($"The user with identity {userName} was not found!");
        }

        user.SetUserPassword(password);
    }

    /// <summary>
    /// Open connection to database<br/>
    /// </summary>
    /// <returns>SQL Server instance connection params </returns>
    public static ServerConnection OpenConnection(string connectionString)
    {
        if (string.IsNullOrWhiteSpace(connectionString))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(connectionString));
        }

        // The returned ServerConnection wraps this SqlConnection after it is opened below. The
        // caller owns its disposal, as CheckSqlCredentials shows by disposing SqlConnectionObject.
        var sqlConnection = new SqlConnection(connectionString);
        var conn = new ServerConnection(sqlConnection);
        sqlConnection.Open();

        return conn;
    }

    /// <summary>
    /// Get user by him identity 
    /// </summary>
    /// <param name="server">SQL Server instance connection</param>
    /// <param name="userName">Target user identity</param>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UserNotFoundException"></exception>
    private static Login GetUserByName(this Server server, string userName)
    {
        if (server == null)
        {
            throw new ArgumentNullException(nameof(server));
        }

        if (string.IsNullOrWhiteSpace(userName))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(userName));
        }

        // An empty login collection gets its own message, separate from the case of one name not
        // being present.
        if (server.Logins == null || server.Logins.Count == 0)
        {
            throw new UserNotFoundException("The list of logins on the SQL Server is empty!");
        }

        // Membership is tested before indexing, so an absent name surfaces as
        // UserNotFoundException instead of a lookup result.
        if (!server.Logins.Contains(userName))
        {
            throw new UserNotFoundException($"The user with identity {userName} doesn't exist on the SQL server!");
        }

        return server.Logins[userName];
    }

    /// <summary>
    /// Return current windows user name
    /// Works only on windows user account 
    /// </summary>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="UserNotFoundException"></exception>
    private static string GetCurrentWindowsUserName()
    {
        var result = string.Empty;
        WindowsIdentity windowsIdentity = null;

        try
        {
            // The identity is disposed in the finally block after its name is copied out, so it is
            // released even if building the principal throws.
            windowsIdentity = WindowsIdentity.GetCurrent();
            result = new WindowsPrincipal(windowsIdentity).Identity.Name;
        }
        finally
        {
            windowsIdentity?.Dispose();
        }

        return result;
    }

    /// <summary>
    /// Checks whether sql user is a system administrator on the target sc sql server
    /// Only works on windows users (domain users) 
    /// </summary>
    /// <param name="sqlUser">sql user login</param>
    private static bool IsUserSysAdmin(this Login sqlUser)
    {
        // Only Windows logins are accepted. SQL-authenticated and other login types raise
        // UnauthorizedAccessException rather than yielding false.
        if (sqlUser.LoginType != LoginType.WindowsUser)
        {
            throw new UnauthorizedAccessException($"The SQL user {sqlUser.Name} is not a Windows User!");
        }

        return sqlUser.IsMember("sysadmin");
    }

    /// <summary>
    /// Set password for windows user, previously validating it against password policy
    /// Only for sql users, that are windows users
    /// </summary>
    /// <param name="sqlUser">Target sql user</param>
    /// <param name="password">New user password</param>
    private static void SetUserPassword(this Login sqlUser, string password)
    {
        if (string.IsNullOrWhiteSpace(password))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(password));
        }

        // The login name and password go to PolicyHelper first, so ChangePassword runs only after
        // that call returns without throwing.
        PolicyHelper.ValidatePasswordForWindowsUser(sqlUser.Name, password);  

        sqlUser.ChangePassword(password);
    }
}
