/*
 * Serves a WCF provisioning service in which most operations follow the same path: check the
 * request, build a database descriptor from the hibernate.cfg file in the service's base
 * directory, pass both to EnvironmentVerifier, ProvisioningAdministrator or LegacyManager, log the
 * request with the outcome, and return that outcome. Every operation except IsAlive catches any
 * exception from these steps and returns it as an error response. Where the descriptor was already
 * built when the failure happened, its text is added to that response. The logger field is the
 * only state the operations share. Three private helpers at the end supply the config path and the
 * host details that Verify adds to its responses.
 */
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Services.Core;
using System;
using System.ServiceModel;
using System.IO;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Data.Services
{
    /// <summary>
    /// Single instance mode makes WCF route every call to one object, so concurrent calls share
    /// this instance; each operation therefore keeps its working data in locals, and only the
    /// logger field is reached by all of them.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ProvisioningService : IProvisioningService
    {
        /// <summary>
        /// Built once when the single service instance is created, then used by every operation for
        /// both success and error logging.
        /// </summary>
        private ILogger _logger = LoggerService
            .GetInstance()
            .GetLogger(typeof(ProvisioningService));

        /// <summary>
        /// Liveness probe that touches neither the configuration nor the database, so it succeeds
        /// even when hibernate.cfg is absent or broken.
        /// </summary>
        public Response<bool> IsAlive()
        {
            return new Response<bool>
            {
                Result = true, Succeeded = true
            };
        }

        public Response<LegacyDataDescriptor> GetLegacyData()
        {
            try
            {
                // Reads the connection settings from the same config file as the other operations,
                // then overwrites the database name on the next line so the legacy data is read
                // from that fixed database instead of the configured one.
                var databaseDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName());
                databaseDescriptor.Database = "PDATA_SQLEXPRESS";
                // Runs after the override so that the check sees the final database name and not
                // the one from the file.
                databaseDescriptor.Assert();
                var legacyDescriptor = LegacyManager.GetLegacyData(databaseDescriptor);
                _logger.Log(legacyDescriptor, "Getting legacy data done.");
                return legacyDescriptor;
            }
            catch (Exception ex)
            {
                // Unlike the request-based operations, the error response here has no request to
                // attach, and no descriptor text is added, even if the descriptor was built before
                // the failure.
                var exceptionResponse = Response<LegacyDataDescriptor>.CreateErrorResponse(ex, "Error on getting legacy data.");
                _logger.Log(exceptionResponse, "Error on getting legacy data.");
                return exceptionResponse;
            }
        }

        public Response<EnvironmentDescriptor> GetEnvironmentInfo()
        {
            try
            {
                // Needs no database descriptor, so a missing or invalid config file does not
                // affect this call.
                var environmentInfoResponse = new EnvironmentVerifier().GetEnvironmentInfo();
                _logger.Log(environmentInfoResponse, "Getting environment info done.");
                return environmentInfoResponse;
            }
            catch (Exception ex)
            {
                var exceptionResponse = Response<EnvironmentDescriptor>.CreateErrorResponse(ex, "Error on getting environment info.");
                _logger.Log(exceptionResponse, "Error on getting environment info.");
                return exceptionResponse;
            }
        }

        public Response<bool> Verify(EnvironmentVerificationRequest request)
        {
            // Declared outside the try so the catch block can tell how far the call got: it stays
            // null if request.Assert or RetrieveDatabaseDescriptor throws, but is already set if
            // descriptor.Assert or the verifier throws.
            DatabaseDescriptor databaseDescriptor = null;
            try
            {
                // The request is checked before the config file is read, so a rejected request
                // never touches the configuration.
                request.Assert();

                databaseDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName());
                databaseDescriptor.Assert();

                var verificationResponse = new EnvironmentVerifier().Verify(databaseDescriptor, request);
                // The host machine name, entry assembly name and descriptor text are added to the
                // response itself, so the caller sees where the service ran and which database it
                // used.
                verificationResponse.AppendInfo(GetHostMachineNameLogMessage());
                verificationResponse.AppendInfo(GetHostAssemblyNameLogMessage());
                verificationResponse.AppendInfo(databaseDescriptor.ToString());
                _logger.Log(request, verificationResponse, "Calling environment verifier done.");
                return verificationResponse;
            }
            catch (Exception ex)
            {
                // The same host details are added on failure as on success, so both kinds of
                // Verify response carry them.
                var exceptionResponse = Response<bool>.CreateErrorResponse(ex, request, "Error on verifying the environment.");
                exceptionResponse.AppendInfo(GetHostMachineNameLogMessage());
                exceptionResponse.AppendInfo(GetHostAssemblyNameLogMessage());
                // Example: if the config file cannot be read, databaseDescriptor is still null and
                // only the two host lines are added; if descriptor.Assert throws, the descriptor
                // exists and its text is added as well.
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on verifying the environment.");
                return exceptionResponse;
            }
        }

        public Response<EnvironmentStatusDescriptor> GetEnvironmentStatusDescriptor(
            GetEnvironmentStatusDescriptorRequest request)
        {
            DatabaseDescriptor databaseDescriptor = null;
            try
            {
                // Same order as Verify: request check, then config read, then descriptor check,
                // then the business call.
                request.Assert();
                databaseDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName());
                databaseDescriptor.Assert();
                var descriptorResponse = new EnvironmentVerifier().GetEnvironmentStatusDescriptor(
                    databaseDescriptor, request);
                _logger.Log(request, descriptorResponse, "Getting the environment status descriptor done.");
                return descriptorResponse;
            }
            catch (Exception ex)
            {
                // Unlike Verify, this error response gets no host details, only the descriptor
                // text when it exists.
                var exceptionResponse = Response<EnvironmentStatusDescriptor>.CreateErrorResponse(
                    ex, request, "Error on getting the environment descriptor.");
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on getting the environment status descriptor.");
                return exceptionResponse;
            }
        }

        public Response<ProvisioningJobDescriptor> GetServerInitialJob(GetServerProvisioningJobRequest request)
        {
            DatabaseDescriptor databaseDescriptor = null;

            try
            {
                request.Assert();

                databaseDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName());
                databaseDescriptor.Assert();

                // The descriptor is handed to ProvisioningAdministrator with the request, so the
                // job is looked up in the database named in hibernate.cfg.
                var serverJobResponse = ProvisioningAdministrator.GetServerInitialJob(
                    databaseDescriptor, request);
                _logger.Log(request, serverJobResponse, "Retrieving server initial job succeeded.");
                return serverJobResponse;
            }
            catch (Exception ex)
            {
                var exceptionResponse = Response<ProvisioningJobDescriptor>.CreateErrorResponse(
                    ex, request, "Error on retrieving server initial job.");
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on retrieving server initial job.");
                return exceptionResponse;
            }
        }

        public Response<ProvisioningJobDescriptor> GetClientInitialJob(GetClientProvisioningJobRequest request)
        {
            DatabaseDescriptor databaseDescriptor = null;

            try
            {
                request.Assert();

                databaseDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName());
                databaseDescriptor.Assert();

                // The variable is called serverJobResponse, but it holds the result of the
                // client-side lookup.
                var serverJobResponse = ProvisioningAdministrator.GetClientInitialJob(
                    databaseDescriptor, request);
                _logger.Log(request, serverJobResponse, "Retrieving client initial job done.");
                return serverJobResponse;
            }
            catch (Exception ex)
            {
                var exceptionResponse = Response<ProvisioningJobDescriptor>.CreateErrorResponse(
                    ex, request, "Error on retrieving client initial job.");
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on retrieving client initial job.");
                return exceptionResponse;
            }
        }

        public Response SaveProvisioningJobDescriptor(SaveProvisioningJobRequest request)
        {
            DatabaseDescriptor databaseDescriptor = null;

            try
            {
                request.Assert();

                databaseDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName());
                databaseDescriptor.Assert();

                // The outcome of the save is passed back to the caller as returned, after it has
                // been logged.
                var saveResponse = ProvisioningAdministrator.Save(databaseDescriptor, request);
                _logger.Log(request, saveResponse, "Saving provisioning job done.");
                return saveResponse;
            }
            catch (Exception ex)
            {
                // Uses the non-generic Response because saving returns no payload; only success or
                // failure plus the attached info reach the caller.
                var exceptionResponse = Response.CreateErrorResponse(
                    ex, request, "Error on saving provisioning job.");
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on saving provisioning job.");
                return exceptionResponse;
            }
        }

        public Response DeleteProvisioningJobDescriptor(DeleteProvisioningJobRequest request)
        {
            DatabaseDescriptor databaseDescriptor = null;

            try
            {
                request.Assert();

                databaseDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName());
                databaseDescriptor.Assert();

                // Follows the same check, config read, descriptor check and business call sequence
                // as the save.
                var deleteResponse = ProvisioningAdministrator.Delete(databaseDescriptor, request);
                _logger.Log(request, deleteResponse, "Deleting provisioning job done.");
                return deleteResponse;
            }
            catch (Exception ex)
            {
                var exceptionResponse = Response.CreateErrorResponse(
                    ex, request, "Error on deleting provisioning job.");
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on deleting provisioning job.");
                return exceptionResponse;
            }
        }

        public Response SaveEnvironmentStatusDescriptor(SaveEnvironmentStatusDescriptorRequest request)
        {
            DatabaseDescriptor databaseDescriptor = null;

            try
            {
                request.Assert();

                databaseDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(GetHibernateConfigFullFileName());
                databaseDescriptor.Assert();

                // The save goes through EnvironmentVerifier and not ProvisioningAdministrator,
                // though it is built the same way as the job save.
                var saveResponse = new EnvironmentVerifier().Save(databaseDescriptor, request);
                _logger.Log(request, saveResponse, "Saving environment status descriptor done.");
                return saveResponse;
            }
            catch (Exception ex)
            {
                var exceptionResponse = Response.CreateErrorResponse(
                    ex, request, "Error on saving environment status descriptor.");
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on saving environment status descriptor.");
                return exceptionResponse;
            }
        }

        /// <summary>
        /// Registers an old station in the legacy database, which stands beside the configured
        /// database on the same server.
        /// </summary>
        public Response RegisterLegacyStation(RegisterLegacyStationRequest request)
        {
            // Null until LegacyManager returns the legacy descriptor, so a failure while building
            // it produces an error response without descriptor text.
            DatabaseDescriptor databaseDescriptor = null;

            try
            {
                request.Assert();

                // The legacy descriptor comes from LegacyManager, which is given the same config
                // path as every other operation.
                databaseDescriptor = LegacyManager.RetrieveLegacyDatabaseDescriptor(GetHibernateConfigFullFileName());

                var registerResponse = LegacyManager.RegisterLegacyStation(databaseDescriptor, request);
                _logger.Log(request, registerResponse, "Registering legacy station done.");
                return registerResponse;
            }
            catch (Exception ex)
            {
                var exceptionResponse = Response.CreateErrorResponse(
                    ex, request, "Error on registering legacy station.");
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on registering legacy station.");
                return exceptionResponse;
            }
        }

        /// <summary>
        /// Removes an old station from the legacy database.
        /// </summary>
        public Response UnregisterLegacyStation(UnregisterLegacyStationRequest request)
        {
            // Built the same way as in RegisterLegacyStation, so both calls reach the same legacy
            // database.
            DatabaseDescriptor databaseDescriptor = null;

            try
            {
                request.Assert();

                // Reads the same config file as registration.
                databaseDescriptor = LegacyManager.RetrieveLegacyDatabaseDescriptor(GetHibernateConfigFullFileName());

                var unregisterResponse = LegacyManager.UnregisterLegacyStation(databaseDescriptor, request);
                _logger.Log(request, unregisterResponse, "Unregistering legacy station done.");
                return unregisterResponse;
            }
            catch (Exception ex)
            {
                var exceptionResponse = Response.CreateErrorResponse(
                    ex, request, "Error on unregistering legacy station.");
                if (databaseDescriptor != null)
                {
                    exceptionResponse.AppendInfo(databaseDescriptor.ToString());
                }
                _logger.Log(request, exceptionResponse, "Error on unregistering legacy station.");
                return exceptionResponse;
            }
        }

        /// <summary>
        /// The path is resolved from the AppDomain base directory and not from the process working
        /// directory, so a host started from any folder finds the file; with a base directory of
        /// C:\Svc\ the result is C:\Svc\hibernate.cfg. The path is rebuilt on each call.
        /// </summary>
        private static string GetHibernateConfigFullFileName()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"hibernate.cfg");
        }

        /// <summary>
        /// Also called inside Verify's catch block, so it must not throw; any failure becomes part
        /// of the returned text instead.
        /// </summary>
        private static string GetHostAssemblyNameLogMessage()
        {
            try
            {
                // GetEntryAssembly returns null when the process was started by unmanaged code,
                // and the resulting NullReferenceException is caught below.
                return string.Format(
                    "Provisioning Service is hosted in assembly \'{0}\'.",
                    System.Reflection.Assembly.GetEntryAssembly().GetName().Name);
            }
            catch (Exception exception)
            {
                // An error is reported as the message text, so Verify's response still gets a line
                // here rather than losing the original error.
                return string.Format(
                    "Error on determining host assembly name. {0}", exception.ToLogMessage());
            }
        }

        /// <summary>
        /// Guarded for the same reason as the assembly-name helper: it runs inside Verify's error
        /// path.
        /// </summary>
        private static string GetHostMachineNameLogMessage()
        {
            try
            {
                // Environment.MachineName can throw InvalidOperationException when the name cannot
                // be read, and that case is caught below.
                return string.Format(
                    "Provisioning Service is running on \'{0}\'.", System.Environment.MachineName);
            }
            catch (Exception exception)
            {
                // A failure here becomes the returned message, so Verify still returns its
                // response.
                return string.Format(
                    "Error on determining host machine name. {0}", exception.ToLogMessage());
            }
        }
    }
}
