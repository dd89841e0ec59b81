using VelnoLin.Business.Provisioning.Contracts;
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Diagnostics;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.ProvisioningService.Contracts;

    /// <summary>
    /// Describes a request for persisting job data.
    /// </summary>
    public class PersistJobDataRequest : IActionRequest, IPersistJobData
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistJobDataRequest"/> class.
        /// </summary>
        /// <param name="dataServicesRootUrl">
        /// Data services URL.
        /// </param>
        /// <param name="packageId">
        /// The package id.
        /// </param>
        /// <param name="versionId">
        /// The version id.
        /// </param>
        /// <param name="provisioningJobDescriptor">
        /// The provisioning job descriptor.
        /// </param>
        public PersistJobDataRequest(string dataServicesRootUrl, Guid packageId, Guid versionId, ProvisioningJobDescriptor provisioningJobDescriptor)
        {
            // Values are stored as given; empty guids and a null descriptor are rejected only by
            // Assert.
            this.DataServicesRootUrl = dataServicesRootUrl;
            this.PackageId = packageId;
            this.VersionId = versionId;
            this.ProvisioningJobDescriptor = provisioningJobDescriptor;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a data services URL.
        /// </summary>
        public string DataServicesRootUrl { get; private set; }

        /// <summary>
        /// Gets the package id.
        /// </summary>
        public Guid PackageId { get; private set; }

        /// <summary>
        /// Gets the version id.
        /// </summary>
        public Guid VersionId { get; private set; }

        /// <summary>
        /// Gets the provisioning job descriptor.
        /// </summary>
        public ProvisioningJobDescriptor ProvisioningJobDescriptor { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Converts an object content to its string representation.
        /// </summary>
        /// <returns>
        /// A string representation of the object.
        /// </returns>
        public string ToLogMessageInternal()
        {
            // The job descriptor is left out of the log line, so only the URL and the two ids
            // identify the request in logs.
            return $"Data services root URL: '{this.DataServicesRootUrl}'. Package id: '{this.PackageId}'. Version id: '{this.VersionId}'.";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for the <see cref="PersistJobDataRequest"/> class.
    /// </summary>
    public static class PersistJobDataRequestExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Asserts whether objects is valid.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this PersistJobDataRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.DataServicesRootUrl, () => request.DataServicesRootUrl);
            // Guid.Empty is treated as "not set", so both ids must be real values before the data
            // is persisted.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
            Assertion.NotNull(request.ProvisioningJobDescriptor, () => request.ProvisioningJobDescriptor);
        }

        #endregion
    }
}
