/*
 * Collects what a client unprovisioning needs, in a fixed order: it checks the request, finds the
 * installed version, resolves the data services URL from a host and port read from the registry,
 * and then asks the provisioning service for the client job and the server job. The results build
 * up in one response data object, and an infos list gathers probing messages that are appended to
 * the response. A failed version lookup, a failed URL resolution or any thrown exception ends in
 * an error response. A failed client lookup only adds a message, while a failed server lookup
 * returns early.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Helper;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class RetriveClientUnprovisioningPrerequisitesStep : ITransitionStep
    {
        public IResponse<TransitionResponseData> Execute(ITransitionRequest inputRequest)
        {
            // Declared outside the try so the catch below can pass it to the error response; if
            // the cast throws, it is still null there.
            RetrieveClientPrerequisitesRequest request = null;
            // Shared by every exit path, so error responses also carry the messages gathered
            // before the failure.
            var infos = new List<string>();

            try
            {
                // Request laden
                request = inputRequest.CastTo<RetrieveClientPrerequisitesRequest>();
                request.Assert();

                // Response erzeugen - Initialisiere Response-Daten
                var responseData = new RetrieveClientUninstallPrerequisitesResponseData(request);
                // Starts out succeeded; later problems either return a separate error response or
                // only add info to this one.
                var response = new Response<RetrieveClientUninstallPrerequisitesResponseData>
                {
                    Succeeded = true,
                    Result = responseData
                }.AppendInfo(request);

                // Ermitteln der derzeit installierten Version
                var installedS4 = VersionManager.FindS4Version(out var error);
                // Any non-empty error text aborts the step, even when a version object was
                // returned.
                if (!string.IsNullOrEmpty(error))
                {
                    return Response<RetrieveClientUninstallPrerequisitesResponseData>.CreateErrorResponse(request, infos, "Determining SIDEXIS 4 version failed. {0}", error);
                }
                responseData.InstalledS4 = installedS4;

                // The inner try gives URL resolution failures their own message instead of the
                // generic one in the outer catch.
                try
                {
                    // Ermittle URL der Datenschnittstellen
                    var discoveredEndPoint = Configuration.ServiceDiscoveryConfigurationSettingsProvider.ProvideConfigurationFromRegistry();
                    var hostname = discoveredEndPoint.Item1;
                    var port = discoveredEndPoint.Item2;
                    var dataServicesRootUrl = ProvisioningServiceUriBuilder.BuildBaseUri(hostname, port);
                    responseData.DataServicesRootUrl = dataServicesRootUrl;
                }
                catch (Exception exception)
                {
                    return Response<RetrieveClientPrerequisitesResponseData>.CreateErrorResponse(request, infos, $"Unable to resolve service URL. Detail: '{exception.ToLogMessage()}'.");
                }

                infos.Add($"Probing: Resolved data services root URL: '{responseData.DataServicesRootUrl}'.");

                // Auftragsdaten vom Provisioning-Service abrufen
                var clientProvisioningJobDescriptor = RetrieveJobItemHelper.RetrieveClientJobDataFromProvisioningService(request, responseData.DataServicesRootUrl, responseData.PreviouslyInstalledS4, out var detetectionSucceeded);

                responseData.ClientProvisioningStatusDetectionSucceeded = detetectionSucceeded;
                // This is not fatal: the step goes on to the server lookup, and the client result
                // is stored below either way.
                if (!clientProvisioningJobDescriptor.Succeeded)
                {
                    infos.Add("Unable to retrieve client provisioning job data by calling the provisioning service.");
                    response.AppendInfo(infos);
                }

                response.AppendHint(clientProvisioningJobDescriptor.Hints);
                responseData.ClientProvisioningJobDescriptor = clientProvisioningJobDescriptor.Result;

                var serverProvisioningJobDescriptor =  RetrieveJobItemHelper.RetrieveServerJobDataFromProvisioningService(request, responseData.DataServicesRootUrl, responseData.PreviouslyInstalledS4, out var serverDetectionSucceeded);

                // If the call failed, detection failed or no descriptor came back, the response is
                // returned still marked succeeded, with no server descriptor and the server
                // detection flag left unset.
                if (!serverProvisioningJobDescriptor.Succeeded || !serverDetectionSucceeded || serverProvisioningJobDescriptor.Result == null)
                {
                    infos.Add("Unable to retrieve server provisioning job data by calling the provisioning service.");
                    response.AppendInfo(infos);
                    return response;
                }

                response.AppendHint(serverProvisioningJobDescriptor.Hints);
                responseData.ServerProvisioningStatusDetectionSucceeded = true;
                responseData.ServerProvisioningJobDescriptor = serverProvisioningJobDescriptor.Result;

                response.AppendInfo(infos);
                return response;
            }
            catch (Exception exception)
            {
                // Covers the cast, the assertion, the job lookups and anything else that throws in
                // the outer try.
                return Response<RetrieveClientUninstallPrerequisitesResponseData>.CreateErrorResponse(exception, request, infos, "Error on retrieving client job item.");
            }
        }
    }
}
