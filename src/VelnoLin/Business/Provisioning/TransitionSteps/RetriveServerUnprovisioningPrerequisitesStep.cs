/*
 * Gathers what is needed to unprovision a server. It casts and asserts the request, probes the
 * environment at the install location, reads the server provisioning job from the local database
 * and finds the installed product version, filling one response-data object along the way. Hints
 * and status lines from each probe collect in a shared message list that is attached to the
 * response. A failed version lookup or any exception ends the step with an error response instead.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Helper;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Services.ProvisioningService.Business;


namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class RetriveServerUnprovisioningPrerequisitesStep : ITransitionStep
    {
        public IResponse<TransitionResponseData> Execute(ITransitionRequest inputRequest)
        {
            // Declared outside the try so the catch can pass it to the error response. It is still
            // null there if the cast throws.
            RetrieveServerPrerequisitesRequest retrieveServerPrerequisitesRequest = null;

            var logMessages = new List<string>();

            try
            {
                retrieveServerPrerequisitesRequest = inputRequest.CastTo<RetrieveServerPrerequisitesRequest>();

                retrieveServerPrerequisitesRequest.Assert();

                // The response wraps this object before it is filled. The later property
                // assignments therefore show up in the returned response, because it holds the
                // same reference.
                var serverPrerequisitesResponseData = new UninstallServerPrerequisitesResponseData(retrieveServerPrerequisitesRequest);

                var response = new Response<UninstallServerPrerequisitesResponseData>
                               {
                                   Succeeded = true,
                                   Result = serverPrerequisitesResponseData
                               }.AppendInfo(retrieveServerPrerequisitesRequest);

                // Get environment data to retrieve database description
                DatabaseDescriptor databaseDescriptor = null;

                // A failed environment probe is not fatal. The descriptor is set to null, and
                // databaseDescriptor stays null, which is then the value the job lookup receives.
                var environmentDescriptorResponse = new EnvironmentVerifier(retrieveServerPrerequisitesRequest.InstallLocation).GetEnvironmentInfo();

                if (!environmentDescriptorResponse.Succeeded)
                {
                    logMessages.Add($"Probing: Getting environment info resulted in an error.");

                    serverPrerequisitesResponseData.EnvironmentDescriptor = null;
                }
                else
                {
                    logMessages.Add($"Probing: Successfully retrieved environment info.");

                    serverPrerequisitesResponseData.EnvironmentDescriptor = environmentDescriptorResponse.Result;
                    databaseDescriptor = environmentDescriptorResponse.Result.DatabaseDescriptor;
                }

                // Hints are collected whether the probe succeeded or failed.
                environmentDescriptorResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));

                // Get provisioning job data from local server
                var jobResponse = RetrieveJobItemHelper.GetServerJobData(retrieveServerPrerequisitesRequest, previouslyInstalledS4: null, databaseDescriptorFromNHibernate: databaseDescriptor, serviceInstalled: false, serverProvisioningStatusDetectionSucceeded: out _);

                // The job lookup receives no previous product, a service-not-installed flag and
                // the database descriptor from the environment probe, and its detection flag is
                // discarded. Its hints are logged even when it fails.
                jobResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));

                var jobDescriptor = jobResponse.Result;

                // Job data is attached only when the lookup succeeded and returned a descriptor.
                // Otherwise ServerProvisioningJobDescriptor stays unset and the step continues.
                if (jobResponse.Succeeded && jobDescriptor != null)
                {
                    logMessages.Add(string.Format("{0} Id: '{1}'. Provisioning status: '{2}'.", "Probing: Retrieving the server provisioning job data from *local* database using probing settings succeeded.", jobDescriptor.Id, jobDescriptor.JobStatus));

                    jobResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));

                    serverPrerequisitesResponseData.ServerProvisioningJobDescriptor = jobDescriptor;

                    response.AppendInfo(logMessages);
                }
                
                // Any non-empty error message counts as failure, whatever version comes back. The
                // error response then carries the messages gathered so far.
                var productVersion = VersionManager.FindS4Version(out string prodcutErrorMessage);

                if (!string.IsNullOrEmpty(prodcutErrorMessage))
                {
                    return Response<RetrieveClientPrerequisitesResponseData>
                        .CreateErrorResponse(retrieveServerPrerequisitesRequest,
                        logMessages,
                        "Determining SIDEXIS 4 version failed. {0}", prodcutErrorMessage);
                }

                logMessages.Add($"Probing: Current SIDEXIS 4 version: '{productVersion.Version}'.");

                serverPrerequisitesResponseData.InstalledS4 = productVersion;

                // Messages are attached again so that the version line reaches the response.
                response.AppendInfo(logMessages);
                return response;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed cast or assertion, becomes an error response
                // that carries the messages gathered up to that point.
                return Response<UninstallServerPrerequisitesResponseData>.CreateErrorResponse(ex, retrieveServerPrerequisitesRequest, ErrorDescriptor.ExceptionDescriptor(-105), logMessages, "Error on retrieving server job item.");
            }
        }
    }
}
