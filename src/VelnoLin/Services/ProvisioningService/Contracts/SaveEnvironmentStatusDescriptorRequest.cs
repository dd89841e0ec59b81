namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System;
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to save an environment status descriptor.
    /// </summary>
    [DataContract]
    public class SaveEnvironmentStatusDescriptorRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="SaveEnvironmentStatusDescriptorRequest" /> class.
        /// </summary>
        /// <param name="environmentStatusDescriptor">The environment status descriptor.</param>
        /// <param name="packageId">
        ///     The package id.
        ///     <para>
        ///         There may be more than one provisioning jobs. Therefore, one must specify both a 'packageId'
        ///         and a 'versionId'.
        ///     </para>
        /// </param>
        /// <param name="versionId">
        ///     The version id.
        ///     <para>
        ///         There may be more than one provisioning jobs. Therefore, one must specify both a 'packageId'
        ///         and a 'versionId'.
        ///     </para>
        /// </param>
        public SaveEnvironmentStatusDescriptorRequest(EnvironmentStatusDescriptor environmentStatusDescriptor, Guid packageId, Guid versionId)
        {
            // The descriptor is stored by reference without validation; Assert rejects null.
            this.EnvironmentStatusDescriptor = environmentStatusDescriptor;
            // Package id and version id are needed together, since more than one provisioning job
            // may exist.
            this.PackageId = packageId;
            this.VersionId = versionId;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the environment status descriptor.
        /// </summary>
        [DataMember]
        public EnvironmentStatusDescriptor EnvironmentStatusDescriptor { get; private set; }

        /// <summary>
        ///     Gets the package id.
        /// </summary>
        [DataMember]
        public Guid PackageId { get; private set; }

        /// <summary>
        ///     Gets the version id.
        /// </summary>
        [DataMember]
        public Guid VersionId { get; private set; }

        #endregion

        /// <summary>
        ///     Returns an internal log message specific to the concrete implementation.
        /// </summary>
        /// <returns>A log message.</returns>
        public string ToLogMessageInternal()
        {
            // Only the ids are logged; the descriptor's status values do not appear in the
            // message.
            return string.Format("Package id: '{0}'. Version id: '{1}'.", this.PackageId, this.VersionId);
        }
    }

    /// <summary>
    ///     Defines extension methods on 'SaveEnvironmentStatusDescriptorRequest'.
    /// </summary>
    public static class SaveEnvironmentStatusDescriptorRequestExtensions
    {
        /// <summary>
        ///     Asserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this SaveEnvironmentStatusDescriptorRequest request)
        {
            // A null request fails before any member is read.
            Assertion.NotNull(request, () => request);
            // The descriptor must be non-null, but its fields are not checked, so any status
            // values are accepted.
            Assertion.NotNull(request.EnvironmentStatusDescriptor, () => request.EnvironmentStatusDescriptor);
            // Both ids must be non-empty guids and are checked after the descriptor.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
        }
    }
}
