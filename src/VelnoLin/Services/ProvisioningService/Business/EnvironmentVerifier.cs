/*
 * Reads and checks the stored state of a provisioning environment, and reports facts about the
 * host process. GetEnvironmentInfo collects the machine name, the entry assembly name and a
 * database descriptor built from NHibernateConfigPath. Verify loads the environment record through
 * EnvironmentRepository and passes it through ordered gates: database version (only when the
 * client is this machine), the provisioning-mode shortcut, migration status, then a single server
 * initial job and a client initial job. GetEnvironmentStatusDescriptor and Save use the two
 * MapFrom overloads, which convert between the stored item's Int32 statuses and the descriptor's
 * enums. Each public method catches exceptions and returns a failed Response instead of throwing.
 */
using System;
using System.Linq;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Services.ProvisioningService.Business
{
    public class EnvironmentVerifier
    {
        /// <summary>
        /// Backing field for the configuration path. GetEnvironmentInfo passes it to
        /// DatabaseDescriptorManager when it builds the database descriptor.
        /// </summary>
        private string nHibernateConfigPath;
        public EnvironmentVerifier()
        {
            // Without an explicit path, the application's base directory is used as the
            // configuration location.
            this.NHibernateConfigPath = AppDomain.CurrentDomain.BaseDirectory;
        }

        public EnvironmentVerifier(string nHibernateConfigPath)
        {
            // Null, empty and whitespace-only paths are rejected here, but the public setter has
            // no such check, so a later assignment can still store one.
            Assertion.NotNullOrWhiteSpace(nHibernateConfigPath, () => nHibernateConfigPath);

            this.NHibernateConfigPath = nHibernateConfigPath;
        }

        public string NHibernateConfigPath
        {
            get { return this.nHibernateConfigPath; }
            set { this.nHibernateConfigPath = value; }
        }

        /// <summary>
        /// Retrieves the environment informations including, the database descriptor, the host assembly name, and the host machine name.
        /// </summary>
        public Response<EnvironmentDescriptor> GetEnvironmentInfo()
        {
            // The steps run in order, and the first helper that reports a message ends the method
            // with an error response. The later steps are then skipped.
            try
            {
                string errorMessage;
                // The helpers report failure through a non-empty out message rather than by
                // throwing. Reusing one errorMessage variable works because each helper resets it
                // to String.Empty before doing anything else.
                var hostMachineName = EnvironmentVerifier.GetHostMachineName(out errorMessage);
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    return Response<EnvironmentDescriptor>.CreateErrorResponse("Retrieving host machine name failed. {0}",
                                                                               errorMessage);
                }

                var hostAssemblyName = EnvironmentVerifier.GetHostAssemblyName(out errorMessage);
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    return Response<EnvironmentDescriptor>.CreateErrorResponse("Retrieving host assembly name failed. {0}",
                                                                               errorMessage);
                }

                // The descriptor lookup is the only step with no out-message guard. Any exception
                // it raises reaches the outer catch and becomes the generic "Error on getting
                // environment info." response.
                var environmentDescriptor = new EnvironmentDescriptor()
                                            {
                                                    DatabaseDescriptor = DatabaseDescriptorManager.Instance.GetFromDefaultConfig
                                                                            (this.NHibernateConfigPath),
                                                    HostMachineName = hostMachineName, HostAssemblyName = hostAssemblyName
                                            };

                return new Response<EnvironmentDescriptor>() {Succeeded = true, Result = environmentDescriptor};
            }
            catch (Exception exception)
            {
                return Response<EnvironmentDescriptor>.CreateErrorResponse(exception, "Error on getting environment info.");
            }
        }

        /// <summary>
        /// Verifies the environment.
        /// - DatabaseVersion must be equal to request's ExpectedDatabaseVersion when the client runs on this machine
        /// - unless in provisioning mode, the migration status must be "Completed" or "CompletedWithErrors",
        ///   and the server and client provisioning jobs must both be "Completed"
        /// </summary>
        public Response<Boolean> Verify(DatabaseDescriptor databaseDescriptor, EnvironmentVerificationRequest request)
        {
            try
            {
                // These checks run inside the try, so if they throw, the catch at the end returns
                // a failed Response instead.
                databaseDescriptor.Assert();
                request.Assert();

                // Compares the requested client with this machine, ignoring case under the current
                // culture. For example, "host01" against "HOST01" matches, and only then is the
                // database version gate applied.
                var isclientServerMode = String.Equals(request.ClientName, Environment.MachineName,
                                                 StringComparison.CurrentCultureIgnoreCase);

                // Each failure branch below sets Result to false, sets an ErrorDescriptor naming
                // the failed gate, and appends a message. Callers should read Result for the
                // verdict.
                var outcome = new Response<Boolean>() {Succeeded = true};

                string errorMessage;

                // When the message is non-empty the load failed and the returned item is ignored.
                // The item is checked with Assert only after this test passes.
                var environmentItem = new EnvironmentRepository(databaseDescriptor).TryLoad(out errorMessage);
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    outcome.Result = false;
                    outcome.ErrorDescriptor = new ErrorDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier, EnvironmentVerifierErrorCode.LoadingEnvironmentItemFailed);
                    outcome.AppendError(String.Format("Verifying the environment failed. {0}", errorMessage));
                    return outcome;
                }

                environmentItem.Assert();

                var environmentStatusDescriptor = this.MapFrom(environmentItem);

                // The version must match only when the request names this machine. For example,
                // ClientName "WS7" on a server named "SRV1" skips straight to the
                // provisioning-mode check.
                if (isclientServerMode)
                {
                    if (environmentStatusDescriptor.DatabaseVersion != request.ExpectedDatabaseVersion)
                    {
                        outcome.Result = false;
                        outcome.ErrorDescriptor = new ErrorDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier, EnvironmentVerifierErrorCode.UnacceptableDatabaseVersion);
                        outcome.AppendError(
                            String.Format(
                                          "Verifying the environment failed. Unacceptable database version: '{0}'. Expected: '{1}'.",
                                          environmentItem.DatabaseVersion, request.ExpectedDatabaseVersion));
                        return outcome;
                    }
                }

                //if in provisioning mode, we don't care about the migration and provisioning status
                if (request.IsInProvisioningMode)
                {
                    outcome.Result = true;
                    outcome.AppendInfo("Environment verifier is running in provisioning mode.");
                    return outcome;
                }

                //migration status should be "Completed" or "CompletedWithErrors"
                if ((environmentStatusDescriptor.MigrationStatus != MigrationStatus.SuccessfullyDone)
                    && (environmentStatusDescriptor.MigrationStatus != MigrationStatus.DoneWithErrors))
                {
                    outcome.Result = false;
                    outcome.ErrorDescriptor = new ErrorDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier, EnvironmentVerifierErrorCode.UnacceptableMigrationStatus);
                    outcome.AppendError(
                        String.Format("Verifying the environment failed. Unacceptable migration status: '{0}'.",
                                      environmentItem.MigrationStatus));
                    return outcome;
                }

                // Server jobs are looked up by package and version only. The client lookup further
                // down also narrows by client name.
                var serverJobsRequest = new GetServerProvisioningJobRequest(request.PackageId, request.VersionId);

                var serverJobsResponse = ProvisioningAdministrator.GetServerInitialJobs(databaseDescriptor, serverJobsRequest);

                // CopyFrom brings over the administrator's own response details first. Result and
                // ErrorDescriptor are then overwritten with the verifier's values, and the wizard
                // hint is appended last.
                if (!serverJobsResponse.Succeeded || (serverJobsResponse.Result == null))
                {
                    outcome.CopyFrom(serverJobsResponse);
                    outcome.Result = false;
                    outcome.ErrorDescriptor = new ErrorDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier, EnvironmentVerifierErrorCode.CompleteServerProvisioningWizardFirst);

                    outcome.AppendError("Verifying the server provisioning status failed. Complete the Server Provisioning Wizard first.");
                    return outcome;
                }

                // Exactly one server job is required. Zero or several both fail with the same
                // error code, and the count is reported, for example "Found '2' server job
                // entries."
                if (serverJobsResponse.Result.Count != 1)
                {
                    outcome.Result = false;
                    outcome.ErrorDescriptor = new ErrorDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier, EnvironmentVerifierErrorCode.CompleteServerProvisioningWizardFirst);

                    outcome.AppendError(String.Format("Verifying the server provisioning status failed. Found '{0}' server job entries.",
                                                      serverJobsResponse.Result.Count));
                    return outcome;
                }

                // The count check above guarantees that Single finds exactly one element here.
                var serverJob = serverJobsResponse.Result.Single();

                if (serverJob.JobStatus != JobStatus.SuccessfullyDone)
                {
                    outcome.Result = false;
                    outcome.ErrorDescriptor = new ErrorDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier, EnvironmentVerifierErrorCode.UnacceptableServerProvisioningStatus);

                    // Here AppendError takes the format arguments itself, while the earlier
                    // branches format the message with String.Format first.
                    outcome.AppendError("The server provisioning status '{0}' is not acceptable. Complete the Server Provisioning Wizard first.", serverJob.JobStatus);
                    return outcome;
                }

                var clientJobRequest = new GetClientProvisioningJobRequest(request.PackageId, request.VersionId,
                                                                   request.ClientName);

                // The client job is only queried after the server job has succeeded, so
                // client-side problems surface only once server provisioning is done.
                var clientJobResponse = ProvisioningAdministrator.GetClientInitialJob(databaseDescriptor, clientJobRequest);
                if (!clientJobResponse.Succeeded || (clientJobResponse.Result == null))
                {
                    outcome.CopyFrom(clientJobResponse);
                    outcome.Result = false;
                    outcome.ErrorDescriptor = new ErrorDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier, EnvironmentVerifierErrorCode.CompleteClientProvisioningWizardFirst);

                    outcome.AppendError(
                        "Verifying the provisioning status of client '{0}' failed. Complete the Client Provisioning Wizard first.",
                        request.ClientName);
                    return outcome;
                }

                var clientJob = clientJobResponse.Result;

                if (clientJob.JobStatus != JobStatus.SuccessfullyDone)
                {
                    outcome.Result = false;
                    outcome.ErrorDescriptor = new ErrorDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier, EnvironmentVerifierErrorCode.UnacceptableClientProvisioningStatus);

                    outcome.AppendError("The provisioning status '{0}' of client '{1}' is not acceptable. Complete the Client Provisioning Wizard first.", clientJob.JobStatus, request.ClientName );
                    return outcome;
                }

                //everything in order
                outcome.Result = true;
                // Reaching this line means every gate that applied to the request has passed.
                return outcome;
            }
            catch (Exception exception)
            {
                // Unlike the other methods' catch blocks, this one attaches an exception
                // ErrorDescriptor tied to the verifier component. Callers can therefore tell an
                // exception apart from a failed gate.
                return Response<bool>.CreateErrorResponse(exception, ErrorDescriptor.ExceptionDescriptor(ServicesProvisioningBusinessComponentCode.EnvironmentVerifier), "Error on verifying the environment.");
            }
        }

        /// <summary>
        /// Performs the same load, assert and map steps as Verify but applies no gates. The stored
        /// status is returned as it is.
        /// </summary>
        public Response<EnvironmentStatusDescriptor> GetEnvironmentStatusDescriptor(DatabaseDescriptor databaseDescriptor,
                                                                                    GetEnvironmentStatusDescriptorRequest request)
        {
            try
            {
                databaseDescriptor.Assert();
                request.Assert();

                string errorMessage;

                var environmentItem = new EnvironmentRepository(databaseDescriptor).TryLoad(out errorMessage);

                if (!String.IsNullOrEmpty(errorMessage))
                {
                    return Response<EnvironmentStatusDescriptor>.CreateErrorResponse("Getting the environment status descriptor failed. {0}", errorMessage);
                }

                environmentItem.Assert();

                var environmentStatusDescriptor = this.MapFrom(environmentItem);

                return new Response<EnvironmentStatusDescriptor>() {Succeeded = true, Result = environmentStatusDescriptor};
            }
            catch (Exception exception)
            {
                return Response<EnvironmentStatusDescriptor>.CreateErrorResponse(exception, "Error on getting the environment status descriptor.");
            }
        }

        /// <summary>
        /// Maps the request's descriptor back to a stored item and writes it. No status or version
        /// rule is checked before saving.
        /// </summary>
        public Response Save(DatabaseDescriptor databaseDescriptor,
                             SaveEnvironmentStatusDescriptorRequest request)
        {
            try
            {
                databaseDescriptor.Assert();
                request.Assert();

                // Save reports failure only by setting a non-empty message.
                string errorMessage = null;

                new EnvironmentRepository(databaseDescriptor).Save(this.MapFrom(request.EnvironmentStatusDescriptor),
                                                                   out errorMessage);

                if (!String.IsNullOrEmpty(errorMessage))
                {
                    return Response.CreateErrorResponse("Saving the environment status descriptor failed. {0}", errorMessage);
                }

                return new Response() {Succeeded = true};
            }
            catch (Exception exception)
            {
                return Response.CreateErrorResponse(exception, "Error on saving the environment status descriptor.");
            }
        }

        /// <summary>
        /// Converts the stored integer statuses into MigrationStatus and ProvisioningStatus through
        /// EnumConverter. DatabaseVersion is copied across unchanged.
        /// </summary>
        private EnvironmentStatusDescriptor MapFrom(EnvironmentItem environmentItem)
        {
            var environmentStatusDescriptor = new EnvironmentStatusDescriptor();
            environmentStatusDescriptor.DatabaseVersion = environmentItem.DatabaseVersion;
            environmentStatusDescriptor.MigrationStatus =
                EnumConverter<MigrationStatus>.ConvertFrom(environmentItem.MigrationStatus);
            environmentStatusDescriptor.ProvisioningStatus =
                EnumConverter<ProvisioningStatus>.ConvertFrom(environmentItem.ProvisioningStatus);

            return environmentStatusDescriptor;
        }

        /// <summary>
        /// The inverse of the mapping above. Enums are cast to Int32, so the stored values are the
        /// enum's underlying numbers, and reading them back depends on EnumConverter accepting
        /// those numbers.
        /// </summary>
        private EnvironmentItem MapFrom(EnvironmentStatusDescriptor environmentStatusDescriptor)
        {
            var environmentItem = new EnvironmentItem()
                                  {
                                          DatabaseVersion = environmentStatusDescriptor.DatabaseVersion,
                                          MigrationStatus = (Int32) environmentStatusDescriptor.MigrationStatus,
                                          ProvisioningStatus = (Int32) environmentStatusDescriptor.ProvisioningStatus
                                  };

            return environmentItem;
        }

        /// <summary>
        /// Assembly.GetEntryAssembly can return null, for example when managed code is hosted by an
        /// unmanaged process. The resulting exception is caught and reported through errorMessage.
        /// </summary>
        private static String GetHostAssemblyName(out String errorMessage)
        {
            var hostAssemblyName = String.Empty;

            errorMessage = String.Empty;
            try
            {
                hostAssemblyName = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
            }
            catch (Exception exception)
            {
                // Reset so a caller never receives a partial value alongside an error message.
                hostAssemblyName = String.Empty;
                errorMessage = String.Format("Error on determining host assembly name. {0}",
                                             exception.ToLogMessage());
            }

            return hostAssemblyName;
        }
        private static String GetHostMachineName(out String errorMessage)
        {
            var hostMachineName = String.Empty;

            errorMessage = String.Empty;
            try
            {
                // Environment.MachineName throws InvalidOperationException when the name cannot be
                // obtained. That case is turned into a message rather than propagated.
                hostMachineName = Environment.MachineName;
            }
            catch (Exception exception)
            {
                hostMachineName = String.Empty;
                errorMessage = String.Format("Error on determining host machine name. {0}",
                                             exception.ToLogMessage());
            }

            return hostMachineName;
        }
    }
}
