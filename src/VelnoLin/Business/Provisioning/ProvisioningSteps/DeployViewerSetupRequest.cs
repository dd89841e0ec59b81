using VelnoLin.Business.Provisioning.Contracts;
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Describes a request for deploying a viewer setup.
    /// </summary>
    public class DeployViewerSetupRequest : IActionRequest, IDeployViewerSetup
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeployViewerSetupRequest"/> class.
        /// </summary>
        /// <param name="sourceDirectory">
        /// The source directory.
        /// </param>
        /// <param name="destDirectoryBase">
        /// Destination directory.
        /// </param>
        public DeployViewerSetupRequest(string sourceDirectory, string destDirectoryBase) : this(sourceDirectory, destDirectoryBase, new List<string>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeployViewerSetupRequest"/> class.
        /// </summary>
        /// <param name="sourceDirectory">
        /// The source directory.
        /// </param>
        /// <param name="destDirectoryBase">
        /// Destination directory.
        /// </param>
        /// <param name="obsoleteFiles">
        /// Obsolete file names.
        /// </param>
        public DeployViewerSetupRequest(string sourceDirectory, string destDirectoryBase, List<string> obsoleteFiles)
        {
            // The list is kept by reference; the two-argument constructor supplies an empty list,
            // so ObsoleteFiles is never null from that path.
            this.ObsoleteFiles = obsoleteFiles;
            this.SourceDirectory = sourceDirectory;
            this.DestinationDirectory = destDirectoryBase;
        }

        /// <summary>
        /// Gets the destination directory.
        /// </summary>
        public string DestinationDirectory { get; private set; }

        /// <summary>
        /// Gets the source directory.
        /// </summary>
        public string SourceDirectory { get; private set; }

        /// <summary>
        /// Gets the source tools directory.
        /// </summary>
        public string SourceTools => Path.Combine(this.SourceDirectory, "Tools");

        /// <summary>
        /// Gets the destination tools directory.
        /// </summary>
        public string DestTools => Path.Combine(this.DestinationDirectory, "Tools");

        /// <summary>
        /// Gets the obsolete file names.
        /// </summary>
        public List<string> ObsoleteFiles { get; private set; }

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
            // Obsolete files are not logged.
            return $"Destination directory: '{this.DestinationDirectory}'. Source directory: '{this.SourceDirectory}'.";
        }

        #endregion
    }

    /// <summary>
    /// Defines extensions for <see cref="DeployViewerSetupRequest"/> class.
    /// </summary>
    public static class DeployViewerSetupRequestExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Asserts whether object is valid.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this DeployViewerSetupRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.DestinationDirectory, () => request.DestinationDirectory);
            // Neither directory has to exist, and ObsoleteFiles is not checked; a null list from
            // the three-argument constructor passes.
            Assertion.NotNullOrWhiteSpace(request.SourceDirectory, () => request.SourceDirectory);
        }

        #endregion
    }
}
