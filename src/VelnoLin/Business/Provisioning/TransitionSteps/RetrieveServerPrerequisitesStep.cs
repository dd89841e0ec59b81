/*
 * Gathers what server provisioning needs before it runs. It refreshes the server configuration
 * files, then reads the previous product id and server setup source from the 64-bit LocalMachine
 * registry. It collects status data and checks that any stored job descriptor has its required
 * fields, then probes the installed XG and S4 versions. Execute drives these steps in this order
 * and stops at the first failed check with an error response that carries the info lines gathered
 * so far. CheckRegistryPrerequisites and GetXgMasterDataPath catch their own exceptions and report
 * failure through a response or an out error message, while Execute turns any other exception into
 * an error response with the collected warnings appended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.Provisioning.Helper;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.OdbcManagement;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.WindowsRegistry;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Services.Core;
using Microsoft.Win32;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Transition step whose successful result is a RetrieveServerPrerequisitesResponseData holding
    /// the registry values, status data, installed versions and, when it applies, the XG master
    /// data path.
    /// </summary>
    public class RetrieveServerPrerequisitesStep : ITransitionStep
    {
        /// <summary>
        /// Passed to the configuration file operation so that it can log.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Maps provisioning error codes to the error descriptors used in this step's validation
        /// and version-probe failures.
        /// </summary>
        private readonly ErrorDescriptorHelper _errorHelper;

        /// <summary>
        /// Succeeds only when every check passes. Failing to find the XG master data path is not a
        /// failure: it leaves MasterDataPathXg null and adds an info line. Info lines collect in
        /// the local list and are passed to each error response, or are attached to the success
        /// response at the end.
        /// </summary>
        public IResponse<TransitionResponseData> Execute(ITransitionRequest inputRequest)
        {
            // Declared outside the try so that the catch block can still hand it to the error
            // response; it stays null if the cast fails.
            RetrieveServerPrerequisitesRequest request = null;
            var infos = new List<string>();
            var warnings = new List<string>();

            try
            {
                // A request of another type, or one failing its own assertions, ends up in the
                // catch block.
                request = inputRequest.CastTo<RetrieveServerPrerequisitesRequest>();
                request.Assert();

                // The response starts out as a success. Later steps only add hints, infos and
                // warnings to it, and any failure returns a separate error response instead.
                var responseData = new RetrieveServerPrerequisitesResponseData(request);

                var response = new Response<RetrieveServerPrerequisitesResponseData>
                {
                    Succeeded = true,
                    Result = responseData // default succeeded response
                }.AppendInfo(request);

                // Do not return if this step failed/succeeded
                VelnoLin.Tools.Extensions.AsyncExtensions.CallSynchronous(ServerConfigurationFileOperations.CreateOrUpdateConfigurationFilesAsync, _logger, request, System.Threading.CancellationToken.None);

                // The registry values are copied into the response data only after the check
                // succeeds.
                var prerequisitesResponse = CheckRegistryPrerequisites(out Guid? previousVersion, out string serverSetupSource);
                if (!prerequisitesResponse.Succeeded)
                {
                    // The sub-response is passed along so that its error details reach the caller.
                    return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(prerequisitesResponse, request, infos,
                        "Retrieving prerequisites from registry failed.");
                }
                // Hints from the sub-step are merged so that they survive into the final response.
                response.AppendHint(prerequisitesResponse.Hints);
                responseData.PreviouslyInstalledS4 = previousVersion;
                responseData.ServerSetupSource = serverSetupSource;

                // responseData is passed in, and the fields read below (the detection flag and the
                // job descriptor) are taken from it after this call.
                var statusResponse = StatusHelper.CollectStatusData(request, responseData, System.Threading.CancellationToken.None);
                // Added before the success check, so the detection flag is recorded in the infos
                // even when collecting status fails.
                infos.Add($"Probing: Status detection succeeded: '{responseData.ServerProvisioningStatusDetectionSucceeded}':");
                if (!statusResponse.Succeeded)
                {
                    return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(statusResponse, request, infos,
                        "Collecting status data failed.");
                }
                response.AppendHint(statusResponse.Hints);

                // The descriptor is validated only when there is one. With none, the version
                // probes run without these checks. Every gap gives the same error code with its
                // own message, and checking stops at the first gap, so a descriptor missing both
                // PdataPath and DbServer reports only PdataPath.
                if (responseData.ServerProvisioningJobDescriptor != null)
                {
                    if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.PdataPath))
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Media share (PDATA) is not set.");
                    }

                    if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbServer))
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Database server is not set.");
                    }

                    if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerInstance))
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: SQL Server instance is not set.");
                    }

                    // Here only presence is required, so a DbPort of 0 passes, unlike the service
                    // ports below.
                    if (!responseData.ServerProvisioningJobDescriptor.DbPort.HasValue)
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Port of SQL Server instance is not set.");
                    }

                    if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerAdminUser))
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Admin login for SQL Server instance is not set.");
                    }

                    if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerAdminPassword))
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Password of admin login for SQL Server instance is not set.");
                    }

                    if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardUser))
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Standard login for SQL Server instance is not set.");
                    }

                    if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.DbSqlServerStandardPassword))
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Password of standard login for SQL Server instance is not set.");
                    }

                    if (string.IsNullOrWhiteSpace(responseData.ServerProvisioningJobDescriptor.ServiceUriHostName))
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Service host name is not set.");
                    }

                    // The service port must have a value and must not be zero. For example,
                    // ServiceUriPort = 0 fails here even though HasValue is true.
                    if (!responseData.ServerProvisioningJobDescriptor.ServiceUriPort.HasValue || responseData.ServerProvisioningJobDescriptor.ServiceUriPort.Value == 0)
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Service port is not set.");
                    }

                    if (!responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort.HasValue || responseData.ServerProvisioningJobDescriptor.ServiceUriSslPort.Value == 0)
                    {
                        return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesJobDataInvalid),
                            infos, "Invalid server provisioning job data found: Service SSL port is not set.");
                    }
                }

                // Failure is signalled by a non-empty errorMessage. A null result with no message
                // means nothing was found and is logged as 'None'.
                var installedXg = VersionManager.FindXgVersion(out var errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesDetermineXgVersion),
                        infos, "Determining SIDEXIS XG version failed. {0}", errorMessage);
                }

                infos.Add("Probing: XG version: '" + (installedXg == null ? "None" : installedXg.Version) + "'.");
                responseData.InstalledXg = installedXg;

                // The same errorMessage variable is overwritten by this lookup, so only the S4
                // error is tested here.
                var installedS4 = VersionManager.FindS4Version(out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(request, _errorHelper.GetErrorDescriptor(ProvisioningStepErrorCode.ErrorServerPrerequisitesDetermineS4Version),
                        infos, "Determining SIDEXIS 4 version failed. {0}", errorMessage);
                }

                infos.Add("Probing: Current SIDEXIS 4 version: '" + (installedS4 == null ? "None" : installedS4.Version) + "'.");
                responseData.InstalledS4 = installedS4;

                // The master data path is looked up only when XG is installed and no previous S4
                // product id was found in the registry. In every other case MasterDataPathXg is
                // set to null.
                if (responseData.InstalledXg != null && !responseData.PreviouslyInstalledS4.HasValue) // SIDEXIS 4 was not yet installed/updated
                {
                    // Failing to get the descriptor is not fatal; it only adds an info line.
                    // Warnings from the lookup go into the warnings list, which is attached to
                    // both the success response and the exception response.
                    var descriptor = XgDatabaseManager.GetXgOdbcDatasourceDescriptor(out errorMessage, warnings);
                    if (!string.IsNullOrEmpty(errorMessage) || descriptor == null)
                    {
                        infos.Add("Probing: Unable to get XG ODBC datasource descriptor. " + errorMessage);
                        responseData.MasterDataPathXg = null;
                    }
                    else
                    {
                        // The descriptor is checked before its ServerUri and Database are used to
                        // build the connection descriptor.
                        descriptor.Assert();
                        responseData.XgOdbcDescriptor = descriptor;

                        // The server and database come from the ODBC datasource, while the
                        // credentials come from the request.
                        var xgSqlServerDatabaseDescriptor = new SqlServerDatabaseDescriptorBuilder()
                            .WithDataSource(descriptor.ServerUri)
                            .WithDatabaseName(descriptor.Database)
                            .WithUserName(request.XgDatabaseUser)
                            .WithPassword(request.XgDatabasePassword)
                            .Build();

                        // GetXgMasterDataPath clears errorMessage first, so a non-empty message
                        // here means the lookup itself threw.
                        var masterDataPath = GetXgMasterDataPath(xgSqlServerDatabaseDescriptor, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            infos.Add($"Probing: Retrieving master data path used by XG failed. {xgSqlServerDatabaseDescriptor} {errorMessage}");
                            responseData.MasterDataPathXg = null;
                        }
                        else
                        {
                            infos.Add($"Probing: Master data path used by XG has been determined: '{masterDataPath}'. {xgSqlServerDatabaseDescriptor}");
                            responseData.MasterDataPathXg = masterDataPath;
                        }
                    }
                }
                else
                {
                    infos.Add("Probing: No need to determine master data path used by XG.");
                    responseData.MasterDataPathXg = null;
                }

                // The only place where infos and warnings are attached to the success response.
                return response.AppendInfo(infos).AppendWarning(warnings);
            }
            catch (Exception exc)
            {
                // Exceptions use the generic exception descriptor rather than _errorHelper, and
                // warnings collected before the throw are still appended.
                return
                    Response<RetrieveServerPrerequisitesResponseData>.CreateErrorResponse(exc, request, ErrorDescriptor.ExceptionDescriptor(ProvisioningStepErrorCode.ExceptionServerPrerequisites),
                        infos, "Error on retrieving server prerequisites.").AppendWarning(warnings);
            }
        }

        /// <summary>
        /// Both values are read from the same provisioning key. A missing previous product id is
        /// allowed and leaves previousVersion null, but a missing server setup source is an error.
        /// The out parameters are set to null first so that they are assigned on every path,
        /// including the catch.
        /// </summary>
        private Response CheckRegistryPrerequisites(out Guid? previousVersion, out string serverSetupSource)
        {
            const string KeyProvisioning = @"SOFTWARE\Evvovik\SIDEXIS4\Provisioning";
            previousVersion = null;
            serverSetupSource = null;
            var infos = new List<string>();

            try
            {
                var response = new Response { Succeeded = true };

                // RegistryView.Registry64 reads the 64-bit view of the registry no matter whether
                // the process is 32- or 64-bit.
                var productKey = RegistryHandler.ReadStringValue(RegistryHive.LocalMachine, RegistryView.Registry64,
                    KeyProvisioning + @"\PreviousProductId", out var keyNotFound, out var valueNotFound, out var errorMessage);
                // A read error is kept apart from a missing key or value: only a read error fails
                // here.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return Response.CreateErrorResponse(new ErrorDescriptor(ProvisioningStepErrorCode.ExceptionServerPrerequisites, RetrieveServerPrerequisitesErrorCode.ReadPreviousVersionFromRegistryFailed), infos,
                        "Retrieving previous SIDEXIS 4 version from registry failed. {0}", errorMessage);
                }
                if (keyNotFound || valueNotFound)
                {
                    infos.Add("Probing: Previous SIDEXIS 4 version key not found in registry.");
                    previousVersion = null;
                }
                else
                {
                    // The stored value must parse as a Guid; a non-empty errorMessage from the
                    // converter fails the check.
                    previousVersion = GuidConverter.ConvertFrom(productKey, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return Response.CreateErrorResponse(new ErrorDescriptor(ProvisioningStepErrorCode.ExceptionServerPrerequisites, RetrieveServerPrerequisitesErrorCode.ReadPreviousVersionFromRegistryFailed), infos,
                            "Previous SIDEXIS 4 version found in registry is not a valid guid. {0}", errorMessage);
                    }

                    infos.Add($"Probing: Previous SIDEXIS 4 version found in registry: '{previousVersion}'.");
                }

                serverSetupSource = RegistryHandler.ReadStringValue(RegistryHive.LocalMachine, RegistryView.Registry64,
                    KeyProvisioning + @"\ServerSetupSource", out keyNotFound, out valueNotFound, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return Response.CreateErrorResponse(new ErrorDescriptor(ProvisioningStepErrorCode.ExceptionServerPrerequisites, RetrieveServerPrerequisitesErrorCode.ReadServerSetupSourceFromRegistryFailed), infos,
                        "Retrieving server setup source from registry failed. {0}", errorMessage);
                }

                // Unlike the product id, the setup source is required, so a missing key or value
                // is an error.
                if (keyNotFound || valueNotFound)
                {
                    return Response.CreateErrorResponse(new ErrorDescriptor(ProvisioningStepErrorCode.ExceptionServerPrerequisites, RetrieveServerPrerequisitesErrorCode.ServerSetupSourceKeyNotFound), infos,
                        "Server setup source not found in registry.");
                }

                // GetFullPath makes the path absolute and resolves relative segments (for example
                // C:\setup\..\media becomes C:\media) before FolderHandler normalizes it. An
                // invalid path throws and is caught below.
                serverSetupSource = Path.GetFullPath(serverSetupSource);
                serverSetupSource = FolderHandler.NormalizeFolderName(serverSetupSource);

                infos.Add("Probing: Server setup source found in registry: '" + serverSetupSource + "'.");

                // The info lines travel on the response; Execute merges only its hints.
                return response.AppendInfo(infos);
            }
            catch (Exception exc)
            {
                // Turns any exception, such as one from GetFullPath, into an error response that
                // keeps the info lines gathered so far.
                return Response.CreateErrorResponse(exc, ErrorDescriptor.ExceptionDescriptor(ProvisioningStepErrorCode.ExceptionServerPrerequisites), infos,
                    "Error on checking prerequisites in registry.");
            }
        }

        /// <summary>
        /// Returns an empty string and sets errorMessage when the lookup throws, so callers must
        /// test errorMessage rather than the path. The descriptor is cast to DatabaseDescriptor
        /// before use.
        /// </summary>
        private static string GetXgMasterDataPath(object databaseDescriptor, out string errorMessage)
        {
            errorMessage = string.Empty;
            var masterDataPath = string.Empty;

            try
            {
                masterDataPath = new SqlServerLegacyDataProvider().GetMasterDataPath((DatabaseDescriptor)databaseDescriptor);
            }
            catch (Exception exc)
            {
                // The message includes the descriptor's log form so that the failing datasource
                // can be identified.
                errorMessage = exc.ToLogMessage("Error on retrieving XG master data path. Database descriptor from ODBC datasource: {0}", ((DatabaseDescriptor)databaseDescriptor).ToLogMessage());
                masterDataPath = string.Empty;
            }

            return masterDataPath;
        }
    }
}
