/*
 * Gathers the inputs for setting up a SQL Server instance. These are the master database
 * descriptor, server and instance names, a port value kept as a string, admin and standard logins,
 * the current Windows user, a list of accounts, and a flag limiting creation to sysadmin accounts.
 * Assert validates the descriptor and requires it to describe the master database. It requires the
 * server, instance, port and credential strings to be non-blank and the account list to be
 * non-null. CurrentWindowsUser and the flag are not checked.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class SqlServerInstanceRequest : IActionRequest, IRequest
    {
        public SqlServerInstanceRequest(
            DatabaseDescriptor masterDatabaseDescriptor,
            string server,
            string instance,
            string persistPort,
            string adminUser,
            string adminPassword,
            string standardUser,
            string standardPassword,
            string currentWindowsUser,
            List<string> accounts,
            bool onlyCreateSysadminAccounts)
        {
            MasterDatabaseDescriptor = masterDatabaseDescriptor;
            Server = server;
            Instance = instance;
            PersistPort = persistPort;
            AdminUser = adminUser;
            AdminPassword = adminPassword;
            StandardUser = standardUser;
            StandardPassword = standardPassword;
            CurrentWindowsUser = currentWindowsUser;
            // The list is stored by reference, so anything the caller adds to or removes from it
            // afterwards shows through Accounts.
            Accounts = accounts;
            OnlyCreateSysadminAccounts = onlyCreateSysadminAccounts;
        }

        public string CurrentWindowsUser { get; private set; }

        public DatabaseDescriptor MasterDatabaseDescriptor { get; private set; }

        public string Server { get; private set; }

        public string Instance { get; private set; }

        /// <summary>
        /// PersistPort stays a string. Assert checks it is non-blank but not that it parses as a
        /// number, so a value like "abc" passes.
        /// </summary>
        public string PersistPort { get; private set; }

        public string AdminUser { get; private set; }

        public string AdminPassword { get; private set; }

        public string StandardUser { get; private set; }

        public string StandardPassword { get; private set; }

        public List<string> Accounts { get; private set; }
        public bool OnlyCreateSysadminAccounts { get; private set; }

        public string ToLogMessageInternal()
        {
            // Only the descriptor, server, instance and port are logged; the user names, passwords
            // and account list are left out.
            return $"Master database descriptor: {MasterDatabaseDescriptor.ToLogMessage()} Server: '{this.Server}'. Instance: '{this.Instance}'. Port: '{this.PersistPort}'.";
        }
    }

    public static class SqlServerInstanceRequestExtensions
    {
        public static void Assert(this SqlServerInstanceRequest request)
        {
            Assertion.NotNull(request, () => request);
            // The descriptor is validated on its own first, then required to describe the master
            // database. IsTrue is given no message for that second check.
            request.MasterDatabaseDescriptor.Assert();
            Assertion.IsTrue(request.MasterDatabaseDescriptor.IsMaster());
            Assertion.NotNullOrWhiteSpace(request.Server, () => request.Server);
            Assertion.NotNullOrWhiteSpace(request.Instance, () => request.Instance);
            Assertion.NotNullOrWhiteSpace(request.PersistPort, () => request.PersistPort);
            Assertion.NotNullOrWhiteSpace(request.AdminUser, () => request.AdminUser);
            Assertion.NotNullOrWhiteSpace(request.AdminPassword, () => request.AdminPassword);
            Assertion.NotNullOrWhiteSpace(request.StandardUser, () => request.StandardUser);
            Assertion.NotNullOrWhiteSpace(request.StandardPassword, () => request.StandardPassword);
            // Only null is rejected here, so an empty Accounts list passes validation.
            Assertion.NotNull(request.Accounts, () => request.Accounts);
        }
    }
}
