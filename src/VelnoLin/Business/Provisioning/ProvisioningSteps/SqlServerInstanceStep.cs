/*
 * Runs one provisioning step for a SQL Server instance. It checks that the master database
 * descriptor has the sysadmin role. On the local machine it also points the instance at a fixed
 * TCP port in the registry and restarts the service. It then creates the admin and standard logins
 * and grants sysadmin to the configured accounts. Every login change runs while two fixed
 * databases are held in single-user mode. Messages that should not fail the step collect in a
 * shared hints list, which is attached to every response returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Infrastructure.Core.WindowsRegistry;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class SqlServerInstanceStep : IActionStep
    {
        /// <summary>
        /// Returns an error response instead of throwing. Any exception, including a failed cast or
        /// assertion, becomes an error response in the catch block. Each early return carries the
        /// hints gathered up to that point.
        /// </summary>
        public Response Execute(IActionRequest inputRequest)
        {
            // Declared outside the try so the catch block can still name the request. It stays
            // null if the cast itself threw.
            SqlServerInstanceRequest request = null;
            // Collects non-fatal messages, such as the remote-server notice or a failed return to
            // multi-user mode. Every response appends them.
            var hints = new List<string>();

            try
            {
                request = inputRequest.CastTo<SqlServerInstanceRequest>();
                request.Assert();

                string errorMessage;
                var databaseManagement = new SqlServerDatabaseManagement();

                    // Checked before anything else, because every later action needs sysadmin
                    // rights. A non-empty error message is treated as failure regardless of the
                    // boolean.
                    bool hasSysadminRole = databaseManagement.DoesUserHaveSqlServerRole(request.MasterDatabaseDescriptor, SqlServerRoleDescriptor.SysAdmin, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return Response.CreateErrorResponse(String.Format("Cannot check database server role: {0}. Database descriptor: {1}. {2}", SqlServerRoleDescriptor.SysAdmin, request.MasterDatabaseDescriptor, errorMessage)).AppendInfo(hints);
                    }

                    if (!hasSysadminRole)
                    {
                        return Response.CreateErrorResponse(String.Format("The passed master database descriptor '{0}' has insufficient permissions. Sysadmin role is required to perform sql server instance step.", request.MasterDatabaseDescriptor)).AppendInfo(hints);
                    }

                    // In this shortcut mode, port configuration, the service restart and login
                    // creation are all skipped. Only the sysadmin grants run, still inside the
                    // single-user wrapper.
                    if (request.OnlyCreateSysadminAccounts)
                    {
                        return ExecuteSqlDatabaseUserAccountModificationActionsSafely(request, databaseManagement, hints,
                            () => AddSysadminAccounts(request, databaseManagement, hints));
                    }

                    // The step counts as local only when the request's server text matches the
                    // machine name, ignoring case. For example, "localhost" or an IP address
                    // counts as remote, so registry edits and the restart are skipped.
                    bool isLocalServer = string.Equals(Environment.MachineName, request.Server, StringComparison.InvariantCultureIgnoreCase);
                    if (isLocalServer)
                    {
                        // The instance ID, not the instance name, is part of the IPAll registry
                        // path that ConfigurePortSettings writes to.
                        string instanceId = GetInstanceIdFromInstanceName(request, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            return Response.CreateErrorResponse(request, "SQL Server instance provisioning failed. {0}", errorMessage).AppendInfo(hints);
                        }

                        ConfigurePortSettings(request, instanceId, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            return Response.CreateErrorResponse(request, "SQL Server instance provisioning failed. {0}", errorMessage).AppendInfo(hints);
                        }
                    }
                    else
                    {
                        // For a remote server, nothing is written or restarted. Execution goes
                        // straight on to the instance-name check and the login actions.
                        hints.Add("Remote SQL Server port adjustment and service restart were skipped and should be done manually.");
                    }

                    // The name is inserted into the net.exe arguments below, so only word
                    // characters, '$' and '#' are accepted. "SQL$01" passes, while "A-B" or "A /Y"
                    // is rejected. A null or empty name skips the check.
                    if (!string.IsNullOrEmpty(request.Instance) && !Regex.IsMatch(request.Instance, @"^[\w$#]+$"))
                    {
                        return Response.CreateErrorResponse(request, "SQL Server instance provisioning failed. {0}", "Invalid instance name.").AppendInfo(hints);
                    }

                    // On the local machine, the instance is stopped and started again so that the
                    // port values just written take effect. /Y answers yes to stopping dependent services.
                    if (isLocalServer)
                    {
                        // If stopping fails, the method returns before the start command is tried.
                        ProcessHandler.StartProcessAndWait("net.exe", String.Format("stop MSSQL${0} /Y", request.Instance), null, ProcessHandler.Options.CreateNoWindow, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            return Response.CreateErrorResponse(request, "SQL Server instance provisioning failed. {0}", errorMessage).AppendInfo(hints);
                        }

                        ProcessHandler.StartProcessAndWait("net.exe", String.Format("start MSSQL${0}", request.Instance), null, ProcessHandler.Options.CreateNoWindow, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            return Response.CreateErrorResponse(request, "SQL Server instance provisioning failed. {0}", errorMessage).AppendInfo(hints);
                        }
                    }

                    // Login creation runs only after the restart, so it reaches the instance with
                    // its new settings. Each failure ends the lambda, and with it the wrapper,
                    // early.
                    return
                        ExecuteSqlDatabaseUserAccountModificationActionsSafely(request, databaseManagement, hints, () =>
                        {
                            // Any error from creating the admin login stops the step before the
                            // standard login is attempted.
                            databaseManagement.CreateAdminLogin(request.MasterDatabaseDescriptor, request.AdminUser, request.AdminPassword, out errorMessage);
                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                return Response.CreateErrorResponse(request, "Creating admin login failed. {0}", errorMessage).AppendInfo(hints);
                            }

                            databaseManagement.CreateStandardLogin(request.MasterDatabaseDescriptor, request.StandardUser, request.StandardPassword, out errorMessage);
                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                return Response.CreateErrorResponse(request, "Creating standard login failed. {0}", errorMessage).AppendInfo(hints);
                            }

                            // The sysadmin grants come last. Their response, success or failure,
                            // becomes the result of the whole step.
                            return AddSysadminAccounts(request, databaseManagement, hints);
                        });

            }
            catch (Exception exception)
            {
                return Response.CreateErrorResponse(exception, request, "Error on provisioning SQL Server instance.").AppendInfo(hints);
            }
        }

        /// <summary>
        /// The databases held in single-user mode during login changes. Both the setup loop and the
        /// finally loop walk this list in order.
        /// </summary>
        private readonly List<string> _relatingDatabases = new List<string> { "SIDEXIS", "PDATA_SQLEXPRESS" };

        /// <summary>
        /// Puts each listed database into single-user mode, then runs func and returns its
        /// response. If switching any database fails, it returns an error before func runs. The
        /// finally block runs on every path, including exceptions from func.
        /// </summary>
        private Response ExecuteSqlDatabaseUserAccountModificationActionsSafely(SqlServerInstanceRequest request,
            SqlServerDatabaseManagement databaseManagement, List<string> hints, Func<Response> func)
        {
            string errorMessage;
            try
            {
                foreach (var db in _relatingDatabases)
                {
                    databaseManagement.SetToSingleUserMode(request.MasterDatabaseDescriptor, db, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return Response.CreateErrorResponse(request, "Setting database:'{0}' to single user mode failed. {1}", db, errorMessage).AppendInfo(hints);
                    }
                }

                // The delegate runs only after every listed database is in single-user mode.
                return func();
            }
            finally
            {
                // This loop tries every database in the list, even those that were never switched
                // because an earlier one failed.
                foreach (var db in _relatingDatabases)
                {
                    databaseManagement.SetToMultiUserMode(request.MasterDatabaseDescriptor, db, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // A failed switch back to multi-user mode is only added as a hint. It
                        // never replaces the response from the try block.
                        hints.Add(String.Format("Setting database:'{0}' to multi user mode failed. {1}", db, errorMessage));
                    }
                }
            }

        }

        /// <summary>
        /// Grants sysadmin to logins, and the branch depends on the descriptor's authentication
        /// mode. With SQL authentication, only the current Windows user is granted, and only when
        /// the server is this machine. With integrated security, each listed account is granted in
        /// order, stopping at the first failure.
        /// </summary>
        private Response AddSysadminAccounts(SqlServerInstanceRequest request,
            SqlServerDatabaseManagement databaseManagement, List<string> hints)
        {
            string errorMessage;
            // With SQL authentication against a remote server, neither branch grants anything, and
            // the method still reports success.
            if (!request.MasterDatabaseDescriptor.UseIntegratedSecurity)
            {
                // check if current user is actually logged in on current machine to prevent silent error removing one's own setup rights
                if (string.Equals(request.Server, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase))
                {
                    string currentUser = request.CurrentWindowsUser;
                    databaseManagement.AddSysAdminRole(request.MasterDatabaseDescriptor, currentUser, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return Response.CreateErrorResponse(request,
                           string.Format("Adding sysadmin role for current user login '{0}' failed. {1}",
                               currentUser, errorMessage)).AppendInfo(hints);
                    }
                }
            }
            else
            {
                // The loop iterates over a copy of the request's accounts, not the request's
                // collection itself.
                var accounts = new List<string>(request.Accounts);
                foreach (var account in accounts)
                {

                    databaseManagement.AddSysAdminRole(request.MasterDatabaseDescriptor, account, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return Response.CreateErrorResponse(request,
                           string.Format("Adding sysadmin role for login '{0}' failed. {1}",
                               account, errorMessage)).AppendInfo(hints);
                    }
                }
            }

            // Success carries both the request details and any hints collected.
            return new Response { Succeeded = true }.AppendInfo(request).AppendInfo(hints);
        }

        /// <summary>
        /// Looks up the instance ID in the 64-bit registry view first, then in the 32-bit view. If
        /// the 64-bit lookup gives null or whitespace, the 32-bit result is used only when it is
        /// non-empty and has no error. Otherwise both error texts are combined, and the result is
        /// an empty string.
        /// </summary>
        private static string GetInstanceIdFromInstanceName(SqlServerInstanceRequest request, out string errorMessage)
        {
            errorMessage = string.Empty;
            string errorMessage64;
            // On a 32-bit OS this lookup returns an empty string with no error, so control always
            // falls through to the 32-bit view.
            var instanceId = GetInstanceIdFromInstanceName(request, RegistryView.Registry64, out errorMessage64);
            if (string.IsNullOrWhiteSpace(instanceId))
            {
                string errorMessage32;
                instanceId = GetInstanceIdFromInstanceName(request, RegistryView.Registry32, out errorMessage32);
                if (string.IsNullOrWhiteSpace(errorMessage32) && !string.IsNullOrWhiteSpace(instanceId)) return instanceId;

                errorMessage = String.Format("Retrieving instance id from instance name '{0}' failed. {1} {2}", request.Instance, errorMessage64, errorMessage32);
                return string.Empty;
            }

            return instanceId; 
        }

        /// <summary>
        /// Reads the instance ID from the given registry view, under the entry path that ends with
        /// the instance name. A read error, a missing key or value, or a blank ID each return null
        /// with an error message. Asking for the 64-bit view on a 32-bit OS returns an empty string
        /// with no error.
        /// </summary>
        private static string GetInstanceIdFromInstanceName(SqlServerInstanceRequest request, RegistryView registryView, out string errorMessage)
        {
            string instanceRegistryEntry = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL\" + request.Instance;
            errorMessage = string.Empty;
            var instanceId = string.Empty;
            if (registryView.Equals(RegistryView.Registry64) && !Environment.Is64BitOperatingSystem)
                return instanceId;

            bool keyMissing;
            bool valueMissing;
            instanceId = RegistryHandler.ReadStringValue(RegistryHive.LocalMachine, registryView, instanceRegistryEntry, out keyMissing, out valueMissing, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = String.Format("Retrieving {0} instance ID from instance name '{1}' failed. {2}", registryView.Equals(RegistryView.Registry64) ? "64bit" : "32bit", request.Instance, errorMessage);
                return null;
            }

            // A missing key or value produces an error message, so the caller can tell it apart
            // from the quiet empty string of the 32-bit-OS case.
            if (keyMissing || valueMissing)
            {
                errorMessage = String.Format("Retrieving {0} instance ID from instance name '{1}' failed. Parent key not found. {2}", registryView.Equals(RegistryView.Registry64) ? "64bit" : "32bit", request.Instance, errorMessage);
                return null;
            }

            if (string.IsNullOrWhiteSpace(instanceId))
            {
                errorMessage = String.Format("Retrieving {0} instance ID from instance name '{1}' failed. Instance ID is empty.", registryView.Equals(RegistryView.Registry64) ? "64bit" : "32bit", request.Instance);
                return null;
            }


            return instanceId;
        }

        /// <summary>
        /// Writes each (path, value) pair under HKLM in the given view, in order. It stops at the
        /// first pair whose key is missing or whose write reports a value problem. Pairs written
        /// before that point are not undone.
        /// </summary>
        private static void WriteKeysToRegistry(IEnumerable<Tuple<string, string>> keySet, RegistryView registryView, out string errorMessage)
        {
            errorMessage = string.Empty;

            foreach (var tuple in keySet)
            {
                bool keyMissing;
                string valueMissing;
                RegistryHandler.WriteStringValue(RegistryHive.LocalMachine, registryView, tuple.Item1, tuple.Item2, out keyMissing, out valueMissing);

                if (keyMissing || !string.IsNullOrEmpty(valueMissing))
                {
                    errorMessage = string.Format("Writing registry key {0} failed. Parent key not found.", tuple.Item1);
                    return;
                }
            }
        }

        /// <summary>
        /// Sets a static TCP port and clears the dynamic ports. It does this both under the
        /// instance-name path and under the instance-ID path's IPAll section. For instance "X" with
        /// ID "Y", it writes TcpPort and TcpDynamicPorts under
        /// "...\X\MSSQLServer\SuperSocketNetLib\Tcp" and under
        /// "...\Y\MSSQLServer\SuperSocketNetLib\Tcp\IPAll".
        /// </summary>
        private static void ConfigurePortSettings(SqlServerInstanceRequest request, string instanceId, out string errorMessage)
        {
            errorMessage = string.Empty;
            //Port configuration
            var keySet = new List<Tuple<string, string>>
            {
                Tuple.Create(
                    @"SOFTWARE\Microsoft\Microsoft SQL Server\" + request.Instance +
                    @"\MSSQLServer\SuperSocketNetLib\Tcp\TcpPort", request.PersistPort),
                Tuple.Create(
                    @"SOFTWARE\Microsoft\Microsoft SQL Server\" + request.Instance +
                    @"\MSSQLServer\SuperSocketNetLib\Tcp\TcpDynamicPorts", string.Empty),
                Tuple.Create(
                    @"SOFTWARE\Microsoft\Microsoft SQL Server\" + instanceId +
                    @"\MSSQLServer\SuperSocketNetLib\Tcp\IPAll\TcpPort", request.PersistPort),
                Tuple.Create(
                    @"SOFTWARE\Microsoft\Microsoft SQL Server\" + instanceId +
                    @"\MSSQLServer\SuperSocketNetLib\Tcp\IPAll\TcpDynamicPorts", string.Empty)
            };

            string localErrorMessage;
            // On a 64-bit OS the 64-bit view is written first. A failure there returns before the
            // 32-bit view is touched.
            if (Environment.Is64BitOperatingSystem)
            {
                WriteKeysToRegistry(keySet, RegistryView.Registry64, out localErrorMessage);

                if (!string.IsNullOrWhiteSpace(localErrorMessage))
                {
                    errorMessage = localErrorMessage;
                    return;
                }
            }

            // The 32-bit view is written on every OS, so on 64-bit systems the same four values go
            // into both views.
            WriteKeysToRegistry(keySet, RegistryView.Registry32, out localErrorMessage);

            if (!string.IsNullOrWhiteSpace(localErrorMessage))
            {
                errorMessage = localErrorMessage;
            }

        }
    }
}
