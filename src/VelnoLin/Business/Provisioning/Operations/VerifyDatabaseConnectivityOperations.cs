/*
 * Confirms that a named database exists on a SQL Server instance, using the admin credentials from
 * the request. After the validator runs and the server name, database name, login and password are
 * confirmed non-blank, it builds a descriptor with WithMasterDatabaseName and those credentials.
 * It then asks SqlServerDatabaseManagement whether the target database exists. A failed check and
 * a missing database both raise a ProvisioningException whose message names the request's
 * DatabaseDescription.
 */
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class VerifyDatabaseConnectivityOperations
    {
        public static void VerifyDatabaseConnectivity(IVerifyDatabaseConnectivity request, CancellationToken cancellationToken)
        {
            VerifyDatabaseConnectivityValidation.Assert(request);
            cancellationToken.ThrowIfCancellationRequested();

            ValidateProperties(request);
            cancellationToken.ThrowIfCancellationRequested();

            // The target database name is not part of this descriptor. It is passed separately to
            // DoesDatabaseExist below.
            DatabaseDescriptor databaseDescriptor = new SqlServerDatabaseDescriptorBuilder().
                    WithDataSource(request.InstanceFullName).WithMasterDatabaseName()
                    .WithUserName(request.AdminLogin).WithPassword(request.AdminPassword)
                    .Build();

            var databaseManagement = new SqlServerDatabaseManagement();

            string errorMessage;

            bool databaseExists = databaseManagement.DoesDatabaseExist(databaseDescriptor, request.DatabaseName,
                    out errorMessage);

            // The error string is checked before the boolean, so a failed query is reported as a
            // failure rather than as a missing database.
            if (!string.IsNullOrEmpty(errorMessage))
                throw new ProvisioningException($"Checking whether '{request.DatabaseDescription}' database exists failed. " +
                                                errorMessage);

            if (!databaseExists)
                throw new ProvisioningException(string.Format("'{0}' database does not exist. {1}", request.DatabaseDescription, databaseDescriptor));
        }

        private static void ValidateProperties(object request)
        {
            // These checks run in this order and the first blank or whitespace-only value throws.
            // Only one missing setting is therefore reported per call.
            if (string.IsNullOrWhiteSpace(((IVerifyDatabaseConnectivity) request).InstanceFullName))
                throw new ProvisioningException("Full name of '" + ((IVerifyDatabaseConnectivity) request).DatabaseDescription + "' database server instance is not set.");

            if (string.IsNullOrWhiteSpace(((IVerifyDatabaseConnectivity) request).DatabaseName))
                throw new ProvisioningException("Name of '" + ((IVerifyDatabaseConnectivity) request).DatabaseDescription + "' database is not set.");

            if (string.IsNullOrWhiteSpace(((IVerifyDatabaseConnectivity) request).AdminLogin))
                throw new ProvisioningException("Admin login to access '" + ((IVerifyDatabaseConnectivity) request).DatabaseDescription + "' database is not set.");

            if (string.IsNullOrWhiteSpace(((IVerifyDatabaseConnectivity) request).AdminPassword))
                throw new ProvisioningException("Password of admin login to access '" + ((IVerifyDatabaseConnectivity) request).DatabaseDescription + "' database is not set.");
        }
    }
}
