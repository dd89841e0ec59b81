/*
 * Collects the facts that decide whether client provisioning may run, returning them in a
 * RetrieveClientPrerequisitesResponseData. Execute first updates the client configuration files.
 * It then runs a fixed chain of checks: the previous product id in the registry, the server job,
 * the client job from the provisioning service, the server migration status, and the installed XG
 * and S4 versions. Each check fills one part of the shared response data. The first check that
 * fails returns its own error response. All probing messages gathered in one list travel with
 * every error response, or are attached to the success response at the end.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using VelnoLin.Business.Provisioning.Helper;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;
using VelnoLin.Infrastructure.Core.WindowsRegistry;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Extensions;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Business.Provisioning.JobEngine;
using System.Threading;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class RetrieveClientPrerequisitesStep : ITransitionStep
    {
        /// <summary>
        /// Built once per instance with this step's component code; it gives the error descriptors
        /// for the failures found in Execute.
        /// </summary>
        private readonly ErrorDescriptorHelper _errorHelper;
        private readonly ILogger _logger;

        public RetrieveClientPrerequisitesStep(ILogger logger)
        {
            _errorHelper = new ErrorDescriptorHelper(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep);
            // A null logger fails here, at construction, not later during Execute.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public IResponse<TransitionResponseData> Execute(ITransitionRequest inputRequest)
        {
            // Declared outside the try so the catch block can pass it on; it is still null there
            // if the cast itself threw.
            RetrieveClientPrerequisitesRequest request = null;
            // One list shared by every check below and handed to each error response, so a failure
            // carries the probing messages gathered up to that point.
            var logMessages = new List<string>();

            try
            {
                request = inputRequest.CastTo<RetrieveClientPrerequisitesRequest>();
                // Any exception from the cast or the assertion reaches the outer catch rather than
                // a check-specific error.
                request.Assert();

                // The result is filled in piece by piece as the checks pass. The wrapping response
                // is marked succeeded from the start, because every failure returns a separate
                // error response instead of this one.
                var responseData = new RetrieveClientPrerequisitesResponseData(request);

                var response = new Response<RetrieveClientPrerequisitesResponseData>
                {
                    Succeeded = true,
                    Result = responseData
                }.AppendInfo(request);

                // Runs the asynchronous configuration file update to completion before any check,
                // with no cancellation. No return value is inspected here.
                AsyncExtensions.CallSynchronous<ILogger, RetrieveClientPrerequisitesRequest>(ClientConfigurationFileOperations.CreateOrUpdateConfigurationFilesAsync, _logger, request, CancellationToken.None);

                // 1. Check client prerequisites in registry
                Response checkRegistryResponse = CheckRegistryPrerequisites(out Guid? previousVersion);

                if (!checkRegistryResponse.Succeeded)
                {
                    // On failure, a new error response built from the registry response is
                    // returned, and the partly filled responseData is dropped.
                    return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(checkRegistryResponse, request, logMessages, "Retrieving prerequisites from registry failed.");
                }

                response.AppendHint(checkRegistryResponse.Hints);
                // Null when the registry key was absent or suppressed; it is not an error.
                responseData.PreviouslyInstalledS4 = previousVersion;

                // Runs after the registry check, so responseData already holds
                // PreviouslyInstalledS4. It gets the same response, data and message list, and its
                // result is returned as it stands when it fails.
                Response<RetrieveClientPrerequisitesResponseData> resultRetrieveAndValidateServerJob = RetrieveAndValidateServerJobHelper.RetrieveAndValidateServerJob(request, response, responseData, _errorHelper, logMessages);

                if (!resultRetrieveAndValidateServerJob.Succeeded)
                {
                    return resultRetrieveAndValidateServerJob;
                }

                // 2. Get client job from provisioning service
                IResponse<ProvisioningJobDescriptor> clientDescriptorResponse = RetrieveJobItemHelper.RetrieveClientJobDataFromProvisioningService(request, responseData.DataServicesRootUrl, responseData.PreviouslyInstalledS4, out var clientProvisioningStatusDetectionSucceeded);
                // The detection flag is stored before the success check, so it is set even when
                // the call itself failed.
                responseData.ClientProvisioningStatusDetectionSucceeded = clientProvisioningStatusDetectionSucceeded;

                if (!clientDescriptorResponse.Succeeded)
                {
                    return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(clientDescriptorResponse, request, logMessages, "Unable to retrieve client provisioning job data by calling the provisioning service.");
                }

                response.AppendHint(clientDescriptorResponse.Hints);
                responseData.ClientProvisioningJobDescriptor = clientDescriptorResponse.Result;

                // A null descriptor passes this check. Only a descriptor that exists but has
                // Guid.Empty as its id is rejected, with the UpdateFromClientJobFailed descriptor.
                if (responseData.ClientProvisioningJobDescriptor != null && responseData.ClientProvisioningJobDescriptor.Id == Guid.Empty)
                {
                    return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromClientJobFailed), logMessages, "Invalid empty client job id '{0}' found in database.", responseData.ClientProvisioningJobDescriptor.Id);
                }

                // 3. Get migration status from provisioning service
                GetEnvironmentStatusDescriptorRequest environmentStatusDescriptorRequest = new GetEnvironmentStatusDescriptorRequest(request.PackageId, request.VersionId);
                // Asks for the environment status of the request's package and version.
                IResponse<EnvironmentStatusDescriptor> checkMigrationStatusResponse = ProvisioningServiceProxy.GetEnvironmentStatusDescriptor(responseData.DataServicesRootUrl, false, environmentStatusDescriptorRequest);
                // The flag reflects only whether the call succeeded; a succeeded call with a null
                // result still sets it to true but then fails below.
                responseData.MigrationStatusDetectionSucceeded = checkMigrationStatusResponse.Succeeded;

                // A null result is treated as the same failure, which keeps the status read on the
                // next lines from dereferencing null.
                if (!checkMigrationStatusResponse.Succeeded || checkMigrationStatusResponse.Result == null)
                {
                    return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(checkMigrationStatusResponse, request, _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.RetrieveMigrationStatusFailed), logMessages, "Getting environment status descriptor from provisioning service failed.");
                }

                // Logged before the status is judged, so a rejected status still shows up in the
                // messages of the error response.
                logMessages.Add($"Probing: The provisioning service returned the migration status. Migration status: '{checkMigrationStatusResponse.Result.MigrationStatus}'.");

                // Only SuccessfullyDone and DoneWithErrors (data rolled back) allow client provisioning; every other status
                // stops the step with error 10.
                if (checkMigrationStatusResponse.Result.MigrationStatus != MigrationStatus.SuccessfullyDone && checkMigrationStatusResponse.Result.MigrationStatus != MigrationStatus.DoneWithErrors)
                {
                    return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.ServerMigrationRequired), logMessages, "Client provisioning cannot run. XG migration on server level is required but not yet successfully done. Migration status: '{0}'.", checkMigrationStatusResponse.Result.MigrationStatus);
                }
                // Stored only after the check above, so it is always SuccessfullyDone or
                // DoneWithErrors.
                responseData.MigrationStatus = checkMigrationStatusResponse.Result.MigrationStatus;

                // 4. Check existing SIDEXIS XG version
                var xgVersion = VersionManager.FindXgVersion(out var errorMessage);
                // A failure is shown by a non-empty message, not by a null return. A null version
                // with no message means XG is not installed, and the log shows "None".
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.DetermineXgVersionFailed), logMessages, "Determining SIDEXIS XG version failed. {0}", errorMessage);
                }

                logMessages.Add("Probing: XG version: '" + (xgVersion == null ? "None" : xgVersion.Version) + "'.");
                responseData.InstalledXg = xgVersion;

                // 5. Check current SIDEXIS 4 version
                MsiProduct s4Version = VersionManager.FindS4Version(out errorMessage);
                // errorMessage is reused; as an out argument it is assigned again by FindS4Version
                // before this test.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.DetermineS4VersionFailed), logMessages, "Determining SIDEXIS 4 version failed. {0}", errorMessage);
                }

                logMessages.Add("Probing: Current SIDEXIS 4 version: '" + (s4Version == null ? "None" : s4Version.Version) + "'.");
                responseData.InstalledS4 = s4Version;

                // Messages are attached here only on the success path; each failure path passes
                // the same list to its error response instead.
                response.AppendInfo(logMessages);
                return response;
            }
            catch (Exception ex)
            {
                // Catches anything not handled above, including cast and assertion failures, where
                // request may still be null.
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(ex, request, ErrorDescriptor.ExceptionDescriptor(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep), logMessages, "Error on retrieving prerequisites for client provisioning.");
            }
        }

        /// <summary>
        /// Reads the previously installed SIDEXIS 4 product id from the registry
        /// </summary>
        /// <returns>Error response - if no error is found, Success = true, otherwise false</returns>
        private static Response CheckRegistryPrerequisites(out Guid? previousVersion)
        {
            // An out parameter must be assigned on every path. Null stands for "no previous
            // version recorded", including when an error response is returned.
            previousVersion = null;
            var logMessages = new List<string>();

            // Returned as a success carrying only info messages unless a registry or conversion
            // error returns an error response first.
            Response checkMigrateResponse = new Response() { Succeeded = true };

            try
            {
                // Reads through the 64-bit registry view of the local machine hive, whatever the
                // bitness of the running process.
                string s4Product = RegistryHandler.ReadStringValue(RegistryHive.LocalMachine, RegistryView.Registry64, "SOFTWARE\\Evvovik\\SIDEXIS4\\Provisioning\\PreviousProductId", out var notFound, out var suppressed, out var error);
                // A read error is checked before notFound and suppressed, so a failed read is an
                // error even if those flags are also set.
                if (!string.IsNullOrEmpty(error))
                {
                    return Response.CreateErrorResponse(new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep, RetrieveClientPrerequisitesErrorCode.ReadPreviousVersionFromRegistryFailed), logMessages, "Retrieving previous SIDEXIS 4 version from registry failed. {0}", error);
                }

                // A missing or suppressed value counts as success, with previousVersion left null.
                if (notFound || suppressed)
                {
                    logMessages.Add("Probing: Previous SIDEXIS 4 version key not found in registry.");
                }
                else
                {
                    // The conversion sets error, so any text it holds afterwards comes from the
                    // conversion.
                    previousVersion = GuidConverter.ConvertFrom(s4Product, out error);
                    if (!string.IsNullOrEmpty(error))
                    {
                        return Response.CreateErrorResponse(new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep, RetrieveClientPrerequisitesErrorCode.PreviousVersionInvalidValue), logMessages, "Previous SIDEXIS 4 version found in registry is not a valid guid. {0}", error);
                    }

                    // Reached only when the conversion gave no error.
                    logMessages.Add(string.Format("Probing: Previous SIDEXIS 4 version found in registry: '{0}'.", previousVersion));
                }

                checkMigrateResponse.AppendInfo(logMessages);
                return checkMigrateResponse;
            }
            catch (Exception ex)
            {
                // An unexpected exception, such as one thrown by the registry access, becomes an
                // error response with the exception descriptor instead of escaping to Execute.
                return Response.CreateErrorResponse(ex, ErrorDescriptor.ExceptionDescriptor(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep), logMessages, "Error on checking prerequisites in registry.");
            }
        }
    }
}
