/*
 * Reads the provisioning service host and port from service discovery settings, builds the base
 * URL and checks that the service answers with environment info. It then loads the server
 * provisioning job and validates it before the client job goes on. The single method fills the
 * caller's responseData step by step and stops at the first failure with an error response. On
 * success, the caller's response object comes back carrying the hints from both service calls.
 * Each step relies on the root URL that the first step stores in responseData.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Configuration;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;


namespace VelnoLin.Business.Provisioning.Helper
{
    /// <summary>
    /// Holds no state of its own; all results go into the objects passed to the method.
    /// </summary>
    public static class RetrieveAndValidateServerJobHelper
    {
        /// <summary>
        /// Runs the steps in a fixed order: resolve the URL, probe the environment, fetch the job,
        /// then validate the job. A later step uses the data stored by an earlier one. Any failure
        /// returns a new error response, and the response argument is dropped in that case.
        /// responseData is changed in place, so whatever was set before a failure stays on the
        /// caller's object.
        /// </summary>
        public static Response<RetrieveClientPrerequisitesResponseData> RetrieveAndValidateServerJob(
            RetrieveClientPrerequisitesRequest request, 
            Response<RetrieveClientPrerequisitesResponseData> response, 
            RetrieveClientPrerequisitesResponseData responseData, 
            ErrorDescriptorHelper _errorHelper, 
            List<string> logMessages)
        {
            // These three locals are assigned below; the flag is only filled through the out
            // parameter of the job lookup.
            Response<EnvironmentDescriptor> getEnvironmentInfoResult;
            Response<ProvisioningJobDescriptor> retrieveServerJobDataFromProvisioningServiceResponse;
            bool serverProvisioningJobExists;

            // 6. Retrieve server provisioning job data for the Client job.
            // Resolve URL to provisioning services.
            try
            {
                (string Host, int Port) config = ServiceDiscoveryConfigurationSettingsProvider.ProvideConfigurationFromRegistry();
                // Only Host and Port are taken from the registry tuple; the two values become the
                // base URI of the provisioning service.
                string configHost = config.Host;
                int configPort = config.Port;
                string rootUrl = ProvisioningServiceUriBuilder.BuildBaseUri(configHost, configPort);
                // Later calls read the URL back from responseData rather than a local, so this
                // assignment must come before them.
                responseData.DataServicesRootUrl = rootUrl;
            }
            catch (Exception ex)
            {
                // Any exception from the registry read or the URI build lands here. The error
                // response carries only the exception's log text, with no error descriptor and no
                // inner response.
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(request: request,
                    logMessages: logMessages,
                    failureMessage: $"Unable to resolve service URL. Detail: '{ex.ToLogMessage()}'.");
            }

            // Reached only when resolution worked, so the logged URL is never left unset by a
            // failed lookup.
            logMessages.Add($"Probing: Resolved data services root URL: '{responseData.DataServicesRootUrl}'.");

            // Chech if the provisioning service is available at all
            getEnvironmentInfoResult = ProvisioningServiceProxy.GetEnvironmentInfo(responseData.DataServicesRootUrl);

            // A call that reports success but returns a null result still counts as failure. This
            // keeps EnvironmentDescriptor from being set to null.
            if (!getEnvironmentInfoResult.Succeeded
                || getEnvironmentInfoResult.Result is null)
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)getEnvironmentInfoResult,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.RetrieveEnvironmentInfoFailed),
                    logMessages: logMessages,
                    failureMessage: "Unable to retrieve environment info.");
            }

            // Hints from the probe are added only after it succeeds; on failure they travel
            // through the inner response passed to CreateErrorResponse instead.
            response.AppendHint(getEnvironmentInfoResult.Hints);
            responseData.EnvironmentDescriptor = getEnvironmentInfoResult.Result;

            // Check if the job data is available.
            retrieveServerJobDataFromProvisioningServiceResponse = RetrieveJobItemHelper.RetrieveServerJobDataFromProvisioningService(request, responseData.DataServicesRootUrl, responseData.PreviouslyInstalledS4, out serverProvisioningJobExists);

            // Three conditions give the same error: the call failed, the out flag says no job
            // exists, or the result is null. So a successful call that finds no job is still
            // reported as a retrieval failure.
            if (!retrieveServerJobDataFromProvisioningServiceResponse.Succeeded
                || !serverProvisioningJobExists
                || retrieveServerJobDataFromProvisioningServiceResponse.Result is null)
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.RetrieveServerJobDataFailed),
                    logMessages: logMessages,
                    failureMessage: $"Unable to retrieve server provisioning job data by calling the provisioning service.");
            }

            response.AppendHint(retrieveServerJobDataFromProvisioningServiceResponse.Hints);
            // The detection flag and the descriptor are set before validation. If a check below
            // rejects the job, responseData still shows detection as succeeded and keeps the
            // rejected descriptor.
            responseData.ServerProvisioningStatusDetectionSucceeded = true;
            responseData.ServerProvisioningJobDescriptor = retrieveServerJobDataFromProvisioningServiceResponse.Result;

            // Validate server provisioning job data.
            if (responseData.ServerProvisioningJobDescriptor.VersionId != request.VersionId)
            {
                // The version must match the request exactly. The found version is passed as a
                // format argument for the '{0}' placeholder rather than interpolated.
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages,
                    "Unexpected version '{0}' found in server provisoning job data. Please run the Server Provisioning Wizard.",
                    new object[] { responseData.ServerProvisioningJobDescriptor.VersionId });
            }

            // Any status other than SuccessfullyDone is rejected, including in-progress states.
            // The actual status fills the '{0}' placeholder.
            if (responseData.ServerProvisioningJobDescriptor.JobStatus    != JobStatus.SuccessfullyDone)
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages,
                    "Server provisioning job has no yet been completed successfully. Job status: '{0}'. Please run the Server Provisioning Wizard.",
                    new object[] { responseData.ServerProvisioningJobDescriptor.JobStatus });
            }

            // From here on the checks run one field at a time and return at the first gap. For
            // example, with Target set to "  " and DbServer empty, only the application server
            // message is reported.
            if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.Target))
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: Application server is not set.");
            }

            // IsNullOrWhiteSpace rejects null, empty and blank values alike, so a path made only
            // of spaces fails here.
            if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.PdataPath))
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: Media share (PDATA) is not set.");
            }

            // The database server, instance, port and both logins are all required. Each check
            // uses the same UpdateFromServerJobFailed descriptor and differs only in its message.
            if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbServer))
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: Database server is not set.");
            }

            if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerInstance))
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: SQL Server instance is not set.");
            }

            // DbPort is nullable and is checked only for null; there is no range check, so a value
            // such as 0 passes.
            if (responseData.ServerProvisioningJobDescriptor.DbPort is null)
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: Port of SQL Server instance is not set.");
            }

            // The admin and standard credentials are checked only for presence; their content is
            // not inspected here.
            if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerAdminUser))
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: Admin login for SQL Server instance is not set.");
            }

            if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerAdminPassword))
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: Password of admin login for SQL Server instance is not set.");
            }

            if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardUser))
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: Standard login for SQL Server instance is not set.");
            }

            if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardPassword))
            {
                return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(
                    (IBaseResponse)retrieveServerJobDataFromProvisioningServiceResponse,
                    request,
                    _errorHelper.GetErrorDescriptor(RetrieveClientPrerequisitesErrorCode.UpdateFromServerJobFailed),
                    logMessages: logMessages,
                    failureMessage: $"Invalid server provisioning job data found: Password of standard login for SQL Server instance is not set.");
            }

            // On success, the caller's own response instance is returned, now holding the hints
            // from both service calls. All data gathered here is on responseData.
            return response;
        }
    }
}
