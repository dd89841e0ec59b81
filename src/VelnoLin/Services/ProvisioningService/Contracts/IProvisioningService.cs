namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.ServiceModel;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a provisioning service.
    /// </summary>
    [ServiceContract]
    public interface IProvisioningService
    {
        /// <summary>
        ///     Asseses if provisioning process is alive or not.
        /// </summary>
        /// <returns>A value indicating whether or not the service is alive.</returns>
        /// <remarks>
        ///     The provisioning process must be alive to work. A client may take an action based on the fact
        ///     the service is alive or not.
        /// </remarks>
        [OperationContract]
        Response<bool> IsAlive();

        /// <summary>
        ///     Gets the legacy data.
        /// </summary>
        /// <returns>Legacy data or master data depending on a server configuration type.</returns>
        [OperationContract]
        Response<LegacyDataDescriptor> GetLegacyData();

        /// <summary>
        ///     Gets environment info.
        /// </summary>
        /// <returns>An environment info.</returns>
        [OperationContract]
        Response<EnvironmentDescriptor> GetEnvironmentInfo();

        /// <summary>
        ///     Verifies the given environment.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A value indicating whether or not the environment verification succeded.</returns>
        [OperationContract]
        Response<bool> Verify(EnvironmentVerificationRequest request);

        /// <summary>
        ///     Gets an environment status descriptor.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>An environment status descriptor.</returns>
        [OperationContract]
        Response<EnvironmentStatusDescriptor> GetEnvironmentStatusDescriptor(GetEnvironmentStatusDescriptorRequest request);

        /// <summary>
        ///     Gets the initial job for the server.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>An initial provisioning job descriptor.</returns>
        [OperationContract]
        Response<ProvisioningJobDescriptor> GetServerInitialJob(GetServerProvisioningJobRequest request);

        /// <summary>
        ///     Gets the initial job for any client coming from the field.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A client initial job. 'null' if the job is not found.</returns>
        [OperationContract]
        Response<ProvisioningJobDescriptor> GetClientInitialJob(GetClientProvisioningJobRequest request);

        /// <summary>
        ///     Creates a new provisioning job for the serer.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A response.</returns>
        [OperationContract]
        Response SaveProvisioningJobDescriptor(SaveProvisioningJobRequest request);

        /// <summary>
        ///     Deletes a provisioning job descriptor.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A response.</returns>
        [OperationContract]
        Response DeleteProvisioningJobDescriptor(DeleteProvisioningJobRequest request);

        /// <summary>
        ///     Saves environment status descriptor.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A response.</returns>
        [OperationContract]
        Response SaveEnvironmentStatusDescriptor(SaveEnvironmentStatusDescriptorRequest request);

        /// <summary>
        ///     Registers a legacy station.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A response.</returns>
        [OperationContract]
        Response RegisterLegacyStation(RegisterLegacyStationRequest request);

        /// <summary>
        ///     Unregisters a legacy station.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A response.</returns>
        [OperationContract]
        Response UnregisterLegacyStation(UnregisterLegacyStationRequest request);
    }
}
