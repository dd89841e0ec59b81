/*
 * Probes an installed server to fill a prerequisites response. It tries to start the named Windows
 * service, then reads the environment descriptor from the running provisioning service or, if the
 * service did not start, from the install location. The database descriptor found there, or a
 * fallback SQL Server instance, goes to the server job lookup and to migration status detection.
 * Migration status is taken from the service, then that descriptor, then the request's probing
 * descriptor, stopping at the first source where both the call and the detection succeed.
 * Collected messages are attached to the responses, and exceptions become error responses rather
 * than leaving CollectStatusData.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Helper
{
    /// <summary>
    /// Helper class to collect provisioning status information.
    /// </summary>
    public abstract class StatusHelper
    {
        /// <summary>
        /// Fills the given <see cref="RetrieveServerPrerequisitesResponseData"/> instance
        /// with several information about the state of an installed server.
        /// </summary>
        public static Response CollectStatusData(RetrieveServerPrerequisitesRequest request, RetrieveServerPrerequisitesResponseData responseData, System.Threading.CancellationToken cancellationToken)
        {
            // Declared outside the try so the catch can still attach whatever was logged before
            // the failure.
            var logMessages = new List<string>();

            try
            {
                var response = new Response { Succeeded = true };

                // An error text from the existence check is handed to ExceptionHelper inside this
                // call; whatever it throws lands in the catch below.
                var serviceStateInfo = StartWindowsServiceIfExists(request.ServiceName, 90, cancellationToken, out var errorMessage);

                logMessages.Add(serviceStateInfo.GetProbingLogString(errorMessage));

                // Started and NotStarted both count as installed; only a missing service makes
                // this false.
                bool serviceIsInstalled = serviceStateInfo != ServiceStateInfo.NotExisting;

                responseData.ServiceIsInstalled = serviceIsInstalled;

                // Only a started service is asked over the data services URL; NotStarted and
                // NotExisting both read the environment from the install location.
                var environmentInfoResponse = GetEnvironmentInfo(serviceStateInfo == ServiceStateInfo.Started, request.DataServicesRootUrl, request.InstallLocation);

                logMessages.Add(GetEnvironmentInfoLog(environmentInfoResponse));

                responseData.EnvironmentDescriptor = environmentInfoResponse.Succeeded ? environmentInfoResponse.Result : null;

                // When the environment lookup failed, the fallback search supplies the descriptor,
                // which is null if neither SQL Server candidate answers; both consumers below
                // receive it unchanged.
                var databaseDescriptor = environmentInfoResponse.Succeeded
                    ? environmentInfoResponse.Result.DatabaseDescriptor
                    : GetFallbackSqlServerInstance(logMessages, request);

                // The out flag reports whether the provisioning status could be determined; the
                // lookup's hints are copied into the shared log on the next line.
                var serverJobDataResponse = RetrieveJobItemHelper.GetServerJobData(request, responseData.PreviouslyInstalledS4, databaseDescriptor, serviceIsInstalled, out bool serverProvisioningStatusDetectionSucceeded);

                serverJobDataResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));

                responseData.ServerProvisioningStatusDetectionSucceeded = serverProvisioningStatusDetectionSucceeded;
                responseData.ServerProvisioningJobDescriptor = serverJobDataResponse.Result;

                // The migration lookup keeps its own messages on retrieveMigrationStatusResponse;
                // they are not merged into logMessages here.
                var retrieveMigrationStatusResponse = GetMigrationStatus(request, databaseDescriptor, serviceIsInstalled, out var migrationStatusDetectionSucceeded);

                responseData.MigrationStatusDetectionSucceeded = migrationStatusDetectionSucceeded;
                responseData.MigrationStatus = retrieveMigrationStatusResponse.Result;

                response.AppendInfo(logMessages);

                // A failed job status detection triggers the fallback SQL Server search, even when
                // it already ran above for databaseDescriptor; its result, possibly null, is
                // stored in its own field.
                if (serverProvisioningStatusDetectionSucceeded == false)
                {
                    responseData.FallbackServerInstanceDescriptor = GetFallbackSqlServerInstance(logMessages, request);
                }

                return response;
            }
            catch (Exception ex)
            {
                // Any exception from the steps above becomes an error response carrying the
                // messages logged so far.
                return Response.CreateErrorResponse(ex, logMessages, failureMessage: "Error on collecting status data.");       
            }
        }

        /// <summary>
        /// Looks for a reachable SQL Server in two steps and returns the first descriptor whose
        /// master database check succeeds, or null. Step one uses the database settings read from
        /// the install location; step two builds a descriptor for the local SIDEXIS_SQL instance
        /// with integrated security. Error texts from each check are logged, not thrown, by this
        /// method. The request arrives as object and is cast to RetrieveServerPrerequisitesRequest.
        /// </summary>
        private static DatabaseDescriptor GetFallbackSqlServerInstance(ICollection<string> logMessages, object request)
        {
            logMessages.Add("Detecting sql server instance by using hibernate.cfg.");

            var environmentVerifier = new EnvironmentVerifier(((RetrieveServerPrerequisitesRequest)request).InstallLocation);
            var environmentInfoResponse = environmentVerifier.GetEnvironmentInfo();
            string errorMessage;

            if (environmentInfoResponse.Succeeded)
            {
                logMessages.Add($"Using hibernate.cfg from location: '{((RetrieveServerPrerequisitesRequest)request).InstallLocation}'.");

                var localDatabaseDescriptor = environmentInfoResponse.Result.DatabaseDescriptor;
                // The database name is switched to Master so the check targets the server's master
                // database whatever database the settings name.
                localDatabaseDescriptor.Database = "Master";

                bool localSqlServerAccessible = new SqlServerDatabaseManagement().DoesDatabaseExist(localDatabaseDescriptor, "Master", out errorMessage);
                // An error text is logged even if the check still reports the database as
                // existing; only the boolean decides the return.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    logMessages.Add($"Detection of sql server instance by using hibernate.cfg has failed. {errorMessage}");
                }

                if (localSqlServerAccessible)
                {
                    return localDatabaseDescriptor;
                }
            }

            // Reached when the settings could not be read or the server they name was not
            // reachable.
            logMessages.Add("Detecting sql server instance by using master database descriptor with integrated security.");

            // The host is Environment.MachineName, so this only finds an instance on the machine
            // running this code.
            DatabaseDescriptor masterDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                .WithServerHostName(Environment.MachineName)
                .WithServerInstanceName("SIDEXIS_SQL")
                .WithMasterDatabaseName()
                .WithUseIntegratedSecurity(true)
                .Build();

            bool masterSqlServerAccessible = new SqlServerDatabaseManagement().DoesDatabaseExist(masterDatabaseDescriptor, "Master", out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                logMessages.Add($"Detection of sql server instance by master database descriptor with integrated security has failed. {errorMessage}");
            }

            // Null signals that neither candidate was reachable; CollectStatusData stores it as
            // is.
            if (!masterSqlServerAccessible)
            {
                return null;
            }

            return masterDatabaseDescriptor;
        }

        /// <summary>
        /// Returns NotExisting, Started or NotStarted. The error text of the existence check is
        /// reused as the out argument of the start call.
        /// </summary>
        private static ServiceStateInfo StartWindowsServiceIfExists(object serviceName, int timeOut, System.Threading.CancellationToken cancellationToken, out string errorMessage)
        {
            var windowsServiceExists = ServiceHandler.DoesWindowsServiceExist((string)serviceName, out errorMessage);
            ExceptionHelper.ThrowExceptionOnErrorMessage<ProvisioningException>(errorMessage, s => new ProvisioningException(s), "Verifying the existence of the SIDEXIS4 service failed. {0}", errorMessage);

            if (!windowsServiceExists)
            {
                return ServiceStateInfo.NotExisting;
            }

            // errorMessage is overwritten here, so the caller only sees the start error once the
            // service is known to exist.
            ServiceHandler.StartService((string)serviceName, timeOut, cancellationToken, out errorMessage);

            // An empty error text is the only success signal checked; a start failure yields
            // NotStarted instead of an exception.
            if (string.IsNullOrEmpty(errorMessage))
            {
                return ServiceStateInfo.Started;
            }

            return ServiceStateInfo.NotStarted;
        }

        /// <summary>
        /// Both arguments are object and cast to string; a non-string value throws
        /// InvalidCastException, which CollectStatusData catches.
        /// </summary>
        private static Response<EnvironmentDescriptor> GetEnvironmentInfo(bool serviceStarted, object dataServicesRootUrl, object installLocation)
        {
            return serviceStarted
                ? ProvisioningServiceProxy.GetEnvironmentInfo((string)dataServicesRootUrl)
                : new EnvironmentVerifier((string)installLocation).GetEnvironmentInfo();
        }

        /// <summary>
        /// Builds one header line for success or failure, followed by one line per hint, each
        /// ending with a line break.
        /// </summary>
        private static string GetEnvironmentInfoLog(Response<EnvironmentDescriptor> environmentInfoResponse)
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendLine(environmentInfoResponse.Succeeded
                ? "Probing: Successfully retrieved environment info."
                : "Probing: Getting environment info resulted in an error.");

            environmentInfoResponse.Hints.ForEach(hint => sb.AppendLine(hint.Message));
            return sb.ToString();
        }

        /// <summary>
        /// Tries up to three sources in order: the provisioning service if the service is
        /// installed, then databaseDescriptor if non-null, then the request's
        /// ProbingDatabaseDescriptor. A source wins when its response succeeded and its out flag is
        /// true. Every path assigns the out flag before returning.
        /// </summary>
        private static Response<MigrationStatus?> GetMigrationStatus(object request, object databaseDescriptor, bool serviceInstalled, out bool migrationStatusDetectionSucceeded)
        {
            var logMessages = new List<string>();

            if (serviceInstalled)
            {
                Response<MigrationStatus?> response = RetrieveMigrationStatusFromProvisioningService(request, out migrationStatusDetectionSucceeded);
                response.Hints.ForEach(hint => logMessages.Add(hint.Message));

                // Example: the service call succeeds but returns no descriptor, so Succeeded and
                // the flag are both true with a null Result; that null is returned and no database
                // is tried.
                if (response.Succeeded & migrationStatusDetectionSucceeded)
                {
                    return response;
                }
            }

            if (databaseDescriptor != null)
            {
                var dbMigrationStatusRespose = RetrieveMigrationStatusFromDatabase(request, databaseDescriptor, out migrationStatusDetectionSucceeded);
                dbMigrationStatusRespose.Hints.ForEach(hint => logMessages.Add(hint.Message));

                if (dbMigrationStatusRespose.Succeeded & migrationStatusDetectionSucceeded)
                {
                    // Messages from earlier attempts are added after the winning response's own
                    // hints, so they appear last.
                    logMessages.ForEach(hint => dbMigrationStatusRespose.Hints.Add(new Hint(hint)));
                    return dbMigrationStatusRespose;
                }
            }
            else
            {
                // Logged so a later successful or error response records that this source was
                // skipped.
                logMessages.Add("Could not check databse from nhibernate.cfg settings. The NHibernate descriptor was not available!");
            }

            // The hints of this last attempt are not copied into logMessages; the error response
            // below receives the response object itself.
            var localDbMigrationStatusResponse = RetrieveMigrationStatusFromDatabase(request, ((RetrieveServerPrerequisitesRequest)request).ProbingDatabaseDescriptor, out migrationStatusDetectionSucceeded);

            if (localDbMigrationStatusResponse.Succeeded & migrationStatusDetectionSucceeded)
            {
                logMessages.ForEach(hint => localDbMigrationStatusResponse.Hints.Add(new Hint(hint)));
                return localDbMigrationStatusResponse;
            }

            // Set explicitly so the out flag is false on this path whatever the last attempt left
            // in it.
            migrationStatusDetectionSucceeded = false;
            return Response<MigrationStatus?>.CreateErrorResponse(localDbMigrationStatusResponse, request as IRequest, logMessages, "Could not retrieve migrations status from service, local db and nhibernate's db.");
        }

        /// <summary>
        /// Asks the provisioning service at DataServicesRootUrl for the environment status
        /// descriptor of the request's package and version. The out flag is cleared first so it
        /// stays false if an exception is caught.
        /// </summary>
        private static Response<MigrationStatus?> RetrieveMigrationStatusFromProvisioningService(object request, out bool migrationStatusDetected)
        {
            var logMessages = new List<string>();
            migrationStatusDetected = false;

            try
            {
                // The response starts as succeeded; the branches below only set Result and attach
                // messages.
                var response = (new Response<MigrationStatus?> { Succeeded = true }).AppendInfo(request as IRequest);
                var descriptorRequest = new GetEnvironmentStatusDescriptorRequest(((RetrieveServerPrerequisitesRequest)request).PackageId, ((RetrieveServerPrerequisitesRequest)request).VersionId);

                var environmentStatusDescriptorResponse = ProvisioningServiceProxy.GetEnvironmentStatusDescriptor(((RetrieveServerPrerequisitesRequest)request).DataServicesRootUrl, false, descriptorRequest);

                if (environmentStatusDescriptorResponse.Succeeded && environmentStatusDescriptorResponse.Result != null)
                {
                    logMessages.Add($"{"Probing: The provisioning service returned the migration status."} Migration status: '{environmentStatusDescriptorResponse.Result.MigrationStatus}'. {descriptorRequest.ToLogMessageInternal()}");
                    environmentStatusDescriptorResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));
                    migrationStatusDetected = true;

                    response.Result = environmentStatusDescriptorResponse.Result.MigrationStatus;
                    response.AppendInfo(logMessages);

                    return response;
                }

                logMessages.Add($"Probing: The provisioning service failed to return the migration status. {descriptorRequest.ToLogMessageInternal()}");
                environmentStatusDescriptorResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));
                // A successful call without a descriptor still counts as detected with a null
                // Result; only a failed call leaves the flag false.
                migrationStatusDetected = environmentStatusDescriptorResponse.Succeeded;

                response.Result = (MigrationStatus?)null;
                response.AppendInfo(logMessages);

                return response;
            }
            catch (Exception ex)
            {
                return Response<MigrationStatus?>.CreateErrorResponse(ex, request as IRequest, logMessages, failureMessage: "Error on retrieving migration status from provisioning service.");
            }
        }

        /// <summary>
        /// Follows the same pattern as the service lookup, but reads the status through an
        /// EnvironmentVerifier for the install location against the given database descriptor; the
        /// flag rules are identical.
        /// </summary>
        private static Response<MigrationStatus?> RetrieveMigrationStatusFromDatabase(object request, object databaseDescriptor, out bool migrationStatusDetected)
        {
            var logMessages = new List<string>();
            migrationStatusDetected = false;

            try
            {
                ((RetrieveServerPrerequisitesRequest)request).Assert();
                ((DatabaseDescriptor)databaseDescriptor).Assert();

                // Reached only when both Assert calls returned; anything they throw is caught
                // below with the flag still false.
                var response = (new Response<MigrationStatus?> { Succeeded = true }).AppendInfo(request as IRequest);

                var environmentVerifier = new EnvironmentVerifier(((RetrieveServerPrerequisitesRequest)request).InstallLocation);
                var descriptorRequest = new GetEnvironmentStatusDescriptorRequest(((RetrieveServerPrerequisitesRequest)request).PackageId, ((RetrieveServerPrerequisitesRequest)request).VersionId);

                var environmentStatusDescriptorResponse = environmentVerifier.GetEnvironmentStatusDescriptor((DatabaseDescriptor)databaseDescriptor, descriptorRequest);

                if (environmentStatusDescriptorResponse.Succeeded && environmentStatusDescriptorResponse.Result != null)
                {
                    // The descriptor is written into the message through its string form, so the
                    // log shows which database was probed.
                    logMessages.Add($"{"Probing: The provisioning service is not available. Retrieving the migration status from *local* database using probing settings succeeded."} Migration status: '{environmentStatusDescriptorResponse.Result.MigrationStatus}'. {descriptorRequest.ToLogMessageInternal()} {databaseDescriptor}");
                    environmentStatusDescriptorResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));
                    migrationStatusDetected = true;

                    response.Result = environmentStatusDescriptorResponse.Result.MigrationStatus;
                    response.AppendInfo(logMessages);

                    return response;
                }

                logMessages.Add($"{"Probing: The provisioning service is not available. Trying to retrieve the migration status from *local* database using probing settings failed."} {descriptorRequest.ToLogMessageInternal()} {databaseDescriptor}");
                environmentStatusDescriptorResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));
                migrationStatusDetected = environmentStatusDescriptorResponse.Succeeded;

                response.Result = (MigrationStatus?)null;
                response.AppendInfo(logMessages);

                return response;
            }
            catch (Exception ex)
            {
                return Response<MigrationStatus?>.CreateErrorResponse(ex, request as IRequest, logMessages, failureMessage: "Error on retrieving migration status from database.");
            }
        }
    }
}
