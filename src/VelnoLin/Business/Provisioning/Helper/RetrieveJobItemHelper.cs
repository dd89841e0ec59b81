/*
 * Looks up the provisioning job for a server or client package by trying several sources in turn:
 * the provisioning service, then a database described by NHibernate settings, and for servers also
 * the probing database carried in the request. Each source is wrapped in a GetJobItemDelegate that
 * builds a job request and fetches the job. RetrieveJobData runs that delegate with the request's
 * version and, if no job comes back and a previously installed version id is given, runs it again
 * with that id. Hint messages from earlier attempts are gathered and copied into the response that
 * is finally returned.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Helper
{
    public static class RetrieveJobItemHelper
    {
        /// <summary>
        /// The optional versionId overrides the request's own version, and the out jobRequest hands
        /// back the request actually sent so it can be written into log messages.
        /// </summary>
        private delegate Response<ProvisioningJobDescriptor> GetJobItemDelegate(out IRequest jobRequest, Guid? versionId = null);

        /// <summary>
        /// The first response that both succeeded and set the detection flag is returned. Because
        /// RetrieveJobData sets the flag from result.Succeeded even when no job is found, a
        /// successful lookup with no job ends the search. For example, if the service answers
        /// successfully with no job and previouslyInstalledS4 is null, the flag is true and neither
        /// database is queried.
        /// </summary>
        public static Response<ProvisioningJobDescriptor> GetServerJobData(RetrieveServerPrerequisitesRequest request, Guid? previouslyInstalledS4, DatabaseDescriptor databaseDescriptorFromNHibernate, bool serviceInstalled, out bool serverProvisioningStatusDetectionSucceeded)
        {
            List<string> logMessages = new List<string>();

            // When serviceInstalled is false the service is skipped entirely and the search starts
            // with the databases.
            if (serviceInstalled)
            {
                Response<ProvisioningJobDescriptor> serviceServerJobResponse = RetrieveServerJobDataFromProvisioningService(request, previouslyInstalledS4, out serverProvisioningStatusDetectionSucceeded);
                // The service hints are copied into logMessages so that they survive into
                // whichever later response is returned.
                serviceServerJobResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));
                if (serviceServerJobResponse.Succeeded && serverProvisioningStatusDetectionSucceeded)
                {
                    return serviceServerJobResponse;
                }
            }

            if (databaseDescriptorFromNHibernate != null)
            {
                Response<ProvisioningJobDescriptor> dbServerJobResponse = RetrieveServerJobDataFromDatabase(request, databaseDescriptorFromNHibernate, previouslyInstalledS4, out serverProvisioningStatusDetectionSucceeded);
                // The messages are added before the outcome is checked. If this response fails it
                // is dropped, and only what is already in logMessages reaches the later responses.
                logMessages.ForEach(hint => dbServerJobResponse.Hints.Add(new Hint(hint)));
                if (dbServerJobResponse.Succeeded && serverProvisioningStatusDetectionSucceeded)
                {
                    return dbServerJobResponse;
                }
            }
            else
            {
                // This message is recorded so that the final response explains why the NHibernate
                // database was not tried.
                logMessages.Add("Could not check database from nhibernate.cfg settings. The NHibernate descriptor was not available!");
            }

            // This last attempt uses the request's own probing database and runs whether or not
            // the NHibernate attempt ran.
            Response<ProvisioningJobDescriptor> localDbServerJobResponse = RetrieveServerJobDataFromDatabase(request, request.ProbingDatabaseDescriptor, previouslyInstalledS4, out serverProvisioningStatusDetectionSucceeded);
            if (localDbServerJobResponse.Succeeded && serverProvisioningStatusDetectionSucceeded)
            {
                // The collected messages are attached only on success; on failure they are passed
                // to CreateErrorResponse instead.
                logMessages.ForEach(hint => localDbServerJobResponse.Hints.Add(new Hint(hint)));
                return localDbServerJobResponse;
            }

            // The flag is forced to false so that it is never true alongside the error response.
            serverProvisioningStatusDetectionSucceeded = false;
            return Response<ProvisioningJobDescriptor>.CreateErrorResponse(localDbServerJobResponse, request, logMessages, "Retrieving server job data from provisioning service, local database and hibernate.cfg failed.");
        }

        /// <summary>
        /// Follows the same order as the server path, except that the service is always tried and
        /// there is no probing-database step. When both attempts fail, the method reports failure.
        /// </summary>
        public static Response<ProvisioningJobDescriptor> GetClientJobData(RetrieveClientPrerequisitesRequest request, string dataServicesRootUrl, Guid? previouslyInstalledS4, DatabaseDescriptor databaseDescriptorFromNHibernate, out bool clientProvisioningStatusDetectionSucceeded)
        {
            List<string> logMessages = new List<string>();

            Response<ProvisioningJobDescriptor> serviceClientJobResponse = RetrieveClientJobDataFromProvisioningService(request, dataServicesRootUrl, previouslyInstalledS4, out clientProvisioningStatusDetectionSucceeded);
            // The service hints are kept so that the database response or the error response
            // carries them.
            serviceClientJobResponse.Hints.ForEach(hint => logMessages.Add(hint.Message));
            if (serviceClientJobResponse.Succeeded && clientProvisioningStatusDetectionSucceeded)
            {
                return serviceClientJobResponse;
            }

            if (databaseDescriptorFromNHibernate != null)
            {
                Response<ProvisioningJobDescriptor> dbClientJobResponse = RetrieveClientJobDataFromDatabase(request, databaseDescriptorFromNHibernate, previouslyInstalledS4, out clientProvisioningStatusDetectionSucceeded);
                logMessages.ForEach(hint => dbClientJobResponse.Hints.Add(new Hint(hint)));
                if (dbClientJobResponse.Succeeded && clientProvisioningStatusDetectionSucceeded)
                {
                    return dbClientJobResponse;
                }
            }
            else
            {
                logMessages.Add("Could not check database from nhibernate.cfg settings. The NHibernate descriptor was not available!");
            }

            clientProvisioningStatusDetectionSucceeded = false;
            // This error response is built only from the request and the gathered messages, with
            // no earlier response attached.
            return Response<ProvisioningJobDescriptor>.CreateErrorResponse(request, logMessages, "Retrieving client job data from provisioning service and hibernate.cfg failed.");
        }

        /// <summary>
        /// The request and the descriptor arrive as object and are cast here, so a wrong runtime
        /// type throws InvalidCastException before any lookup is made.
        /// </summary>
        private static Response<ProvisioningJobDescriptor> RetrieveServerJobDataFromDatabase(object request, object databaseDescriptor, Guid? previouslyInstalledS4, out bool provisioningStatusDetected)
        {
            var probingRequest = (RetrieveServerPrerequisitesRequest)request;
            var probingDatabaseDescriptor = (DatabaseDescriptor)databaseDescriptor;
            GetJobItemDelegate getJobItem = delegate(out IRequest jobRequest, Guid? versionId)
            {
                // On the first call versionId is null, so probingRequest.VersionId is used; on the
                // retry RetrieveJobData passes previouslyInstalledS4, which takes precedence.
                return RetrieveServerJobItemFromDatabase(probingRequest.PackageId, versionId ?? probingRequest.VersionId, probingDatabaseDescriptor, out jobRequest);
            };
            Response<ProvisioningJobDescriptor> result = RetrieveJobData(probingRequest, previouslyInstalledS4, out provisioningStatusDetected, getJobItem, "Probing: The provisioning service is not available. Trying to retrieve the server provisioning job data from *local* database using probing settings failed.", "Probing: The provisioning service is not available. Retrieving the server provisioning job data from *local* database using probing settings succeeded.", "Error on retrieving server job data from database.");
            // The descriptor's string form is appended so that the log shows which database was
            // queried, including when nothing was found.
            result.AppendInfo($"{probingDatabaseDescriptor}");
            return result;
        }

        /// <summary>
        /// Client counterpart of the server database lookup. The client machine name is part of the
        /// job request, so jobs are resolved per client.
        /// </summary>
        public static Response<ProvisioningJobDescriptor> RetrieveClientJobDataFromDatabase(RetrieveClientPrerequisitesRequest request, DatabaseDescriptor databaseDescriptor, Guid? previouslyInstalledS4, out bool provisioningStatusDetected)
        {
            GetJobItemDelegate getJobItem = delegate(out IRequest jobRequest, Guid? versionId)
            {
                return RetrieveClientJobItemFromDatabase(request.PackageId, versionId ?? request.VersionId, request.ClientMachineName, databaseDescriptor, out jobRequest);
            };
            Response<ProvisioningJobDescriptor> result = RetrieveJobData(request, previouslyInstalledS4, out provisioningStatusDetected, getJobItem, "Probing: The provisioning service is not available. Trying to retrieve the client provisioning job data from *local* database using probing settings failed.", "Probing: The provisioning service is not available. Retrieving the client provisioning job data from *local* database using probing settings succeeded.", "Error on retrieving client job data from database.");
            result.AppendInfo($"{databaseDescriptor}");
            return result;
        }

        /// <summary>
        /// Fetches the server job using the package, version and root URL supplied with a client
        /// request.
        /// </summary>
        public static Response<ProvisioningJobDescriptor> RetrieveServerJobDataFromProvisioningService(RetrieveClientPrerequisitesRequest request, string dataServicesRootUrl, Guid? previouslyInstalledS4, out bool provisioningStatusDetected)
        {
            return RetrieveServerJobDataFromProvisioningService(request, request.PackageId, request.VersionId, dataServicesRootUrl, previouslyInstalledS4, out provisioningStatusDetected);
        }

        /// <summary>
        /// The delegate captures the request and the URL, and uses the retry version in place of
        /// request.VersionId when one is given.
        /// </summary>
        public static Response<ProvisioningJobDescriptor> RetrieveClientJobDataFromProvisioningService(RetrieveClientPrerequisitesRequest request, string dataServicesRootUrl, Guid? previouslyInstalledS4, out bool provisioningStatusDetected)
        {
            GetJobItemDelegate getJobItem = delegate(out IRequest jobRequest, Guid? previsoulyVersionId)
            {
                return RetrieveClientJobItemFromProvisioningService(request.PackageId, previsoulyVersionId ?? request.VersionId, request.ClientMachineName, dataServicesRootUrl, out jobRequest);
            };
            return RetrieveJobData(request, previouslyInstalledS4, out provisioningStatusDetected, getJobItem, "Probing: The provisioning service failed to return the client provisioning job data.", "Probing: The provisioning service returned client provisioning job data.", "Error on retrieving client job data from provisioning service.");
        }

        /// <summary>
        /// Shared implementation for both server service overloads. Package and version are
        /// captured as values, so the delegate does not depend on the request's type.
        /// </summary>
        private static Response<ProvisioningJobDescriptor> RetrieveServerJobDataFromProvisioningService(object request, Guid packageId, Guid versionId, object dataServicesRootUrl, Guid? previouslyInstalledS4, out bool provisioningStatusDetected)
        {
            string rootUrl = (string)dataServicesRootUrl;
            GetJobItemDelegate getJobItem = delegate(out IRequest jobRequest, Guid? previsoulyVersionId)
            {
                return RetrieveServerJobItemFromProvisioningService(packageId, previsoulyVersionId ?? versionId, rootUrl, out jobRequest);
            };
            return RetrieveJobData(request, previouslyInstalledS4, out provisioningStatusDetected, getJobItem, "Probing: The provisioning service failed to return the server provisioning job data.", "Probing: The provisioning service returned server provisioning job data.", "Error on retrieving server job data from provisioning service.");
        }

        /// <summary>
        /// The request is cast once per property, so a request of another type throws
        /// InvalidCastException.
        /// </summary>
        private static Response<ProvisioningJobDescriptor> RetrieveServerJobDataFromProvisioningService(object request, Guid? previouslyInstalledS4, out bool provisioningStatusDetected)
        {
            return RetrieveServerJobDataFromProvisioningService(request, ((RetrieveServerPrerequisitesRequest)request).PackageId, ((RetrieveServerPrerequisitesRequest)request).VersionId, ((RetrieveServerPrerequisitesRequest)request).DataServicesRootUrl, previouslyInstalledS4, out provisioningStatusDetected);
        }

        /// <summary>
        /// Makes at most two lookups. The response returned from the try block always has Succeeded
        /// set to true; whether a job was found shows only in Result, and whether the status is
        /// known shows in provisioningStatusDetected. Both outcomes carry the gathered log
        /// messages.
        /// </summary>
        private static Response<ProvisioningJobDescriptor> RetrieveJobData(object request, Guid? previouslyInstalledS4, out bool provisioningStatusDetected, object retrieveJobItem, object ProbingFailedMessage, object ProbingSucceededMessage, object failureMessage)
        {
            // The flag starts false so that it stays false when the catch block returns.
            provisioningStatusDetected = false;
            List<string> logMessages = new List<string>();
            try
            {
                // The response is created up front with the request's info, so every return path
                // carries it.
                Response<ProvisioningJobDescriptor> loaded = new Response<ProvisioningJobDescriptor> { Succeeded = true }.AppendInfo(((IRequest)request));
                IRequest jobRequest;
                // No version argument is passed, so the delegate falls back to the request's
                // version.
                Response<ProvisioningJobDescriptor> result = ((GetJobItemDelegate)retrieveJobItem)(out jobRequest);
                // A successful call with a null Result is treated as "no job", not as a hit.
                if (result.Succeeded && result.Result != null)
                {
                    logMessages.Add($"{ProbingSucceededMessage} Id: '{result.Result.Id}'. Provisioning status: '{result.Result.JobStatus}'. {jobRequest.ToLogMessageInternal()}");
                    result.Hints.ForEach(hint => logMessages.Add(hint.Message));
                    provisioningStatusDetected = true;
                    loaded.Result = result.Result;
                    loaded.AppendInfo(logMessages);
                    return loaded;
                }

                logMessages.Add($"{ProbingFailedMessage} {jobRequest.ToLogMessageInternal()}");
                result.Hints.ForEach(hint => logMessages.Add(hint.Message));
                // With no earlier version to try, a successful lookup that found no job still
                // counts as a detected status, because result.Succeeded is true.
                if (!previouslyInstalledS4.HasValue)
                {
                    provisioningStatusDetected = result.Succeeded;
                    loaded.Result = null;
                    loaded.AppendInfo(logMessages);
                    return loaded;
                }

                // The retry uses the previously installed version id in place of the request's
                // version.
                result = ((GetJobItemDelegate)retrieveJobItem)(out jobRequest, previouslyInstalledS4);
                if (result.Succeeded && result.Result != null)
                {
                    logMessages.Add($"{ProbingSucceededMessage} Id: '{result.Result.Id}'. Provisioning status: '{result.Result.JobStatus}'. {jobRequest.ToLogMessageInternal()}");
                    result.Hints.ForEach(hint => logMessages.Add(hint.Message));
                    provisioningStatusDetected = true;
                    loaded.Result = result.Result;
                    loaded.AppendInfo(logMessages);
                    return loaded;
                }

                logMessages.Add($"{ProbingFailedMessage} {jobRequest.ToLogMessageInternal()}");
                result.Hints.ForEach(hint => logMessages.Add(hint.Message));
                // As after the first attempt, only a failed call leaves the flag false; a
                // successful empty answer sets it to true.
                provisioningStatusDetected = result.Succeeded;
                loaded.Result = null;
                loaded.AppendInfo(logMessages);
                return loaded;
            }
            catch (System.Exception ex)
            {
                // Any exception from the lookup, the casts or the log formatting ends here, and
                // the messages gathered so far are kept in the error response.
                return Response<ProvisioningJobDescriptor>.CreateErrorResponse(ex, ((IRequest)request), logMessages, (string)failureMessage);
            }
        }

        private static Response<ProvisioningJobDescriptor> RetrieveServerJobItemFromDatabase(Guid packageId, Guid versionId, object databaseDescriptor, out IRequest jobRequest)
        {
            // The job request is created first so that the same object goes to the caller through
            // the out parameter and to the database query.
            jobRequest = new GetServerProvisioningJobRequest(packageId, versionId);
            // The job is read directly from the given database through ProvisioningAdministrator
            // rather than through the service.
            return ProvisioningAdministrator.GetServerInitialJob((DatabaseDescriptor)databaseDescriptor, (GetServerProvisioningJobRequest)jobRequest);
        }

        private static Response<ProvisioningJobDescriptor> RetrieveClientJobItemFromDatabase(Guid packageId, Guid versionId, object clientName, object databaseDescriptor, out IRequest jobRequest)
        {
            jobRequest = new GetClientProvisioningJobRequest(packageId, versionId, (string)clientName);
            // The client name is cast from object, so a value that is not a string throws
            // InvalidCastException.
            return ProvisioningAdministrator.GetClientInitialJob((DatabaseDescriptor)databaseDescriptor, (GetClientProvisioningJobRequest)jobRequest);
        }

        private static Response<ProvisioningJobDescriptor> RetrieveServerJobItemFromProvisioningService(Guid packageId, Guid versionId, object dataServicesRootUrl, out IRequest jobRequest)
        {
            jobRequest = new GetServerProvisioningJobRequest(packageId, versionId);
            // The job is fetched from the provisioning service at the given root URL through
            // ProvisioningServiceProxy.
            return ProvisioningServiceProxy.GetServerInitialJob((string)dataServicesRootUrl, (GetServerProvisioningJobRequest)jobRequest);
        }

        private static Response<ProvisioningJobDescriptor> RetrieveClientJobItemFromProvisioningService(Guid packageId, Guid versionId, object clientName, object dataServicesRootUrl, out IRequest jobRequest)
        {
            // The client name is cast from object, so a value that is not a string throws
            // InvalidCastException.
            jobRequest = new GetClientProvisioningJobRequest(packageId, versionId, (string)clientName);
            return ProvisioningServiceProxy.GetClientInitialJob((string)dataServicesRootUrl, (GetClientProvisioningJobRequest)jobRequest);
        }
    }
}
