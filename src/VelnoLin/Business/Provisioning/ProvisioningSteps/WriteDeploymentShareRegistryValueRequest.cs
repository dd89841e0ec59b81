namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using System.IO;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Represents a request for writing deployment share registry value.
    /// </summary>
    public partial class WriteDeploymentShareRegistryValueRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteDeploymentShareRegistryValueRequest"/> class.
        /// </summary>
        /// <param name="registryValue">
        /// Registry value.
        /// </param>
        /// <param name="deploymentShare">
        /// Deployment share.
        /// </param>
        public WriteDeploymentShareRegistryValueRequest(string registryValue, string deploymentShare)
        {
            // Debug-only contract checks; the extension Assert enforces the same non-blank rules
            // in every build.
            Contract.Assert(string.IsNullOrWhiteSpace(registryValue) == false, nameof(registryValue));
            Contract.Assert(string.IsNullOrWhiteSpace(deploymentShare) == false, nameof(deploymentShare));

            this.RegistryValue = registryValue;
            this.DeploymentShare = deploymentShare;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the registry value.
        /// </summary>
        public string RegistryValue { get; }

        /// <summary>
        /// Gets the deployment share.
        /// </summary>
        public string DeploymentShare { get; }

        #endregion
    }

    /// <summary>
    /// Provides extensions for <see cref="WriteDeploymentShareRegistryValueRequest"/> class.
    /// </summary>
    public static class WriteDeploymentShareRegistryValueRequestExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Asserts whether object is valid.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this WriteDeploymentShareRegistryValueRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.RegistryValue, () => request.RegistryValue);
            Assertion.NotNullOrWhiteSpace(request.DeploymentShare, () => request.DeploymentShare);
            // The deployment share must already exist as a directory when the step is validated;
            // it is not created by this request.
            Assertion.IsTrue(Directory.Exists(request.DeploymentShare), "'{0}' does not exist.", request.DeploymentShare);
        }

        #endregion
    }
}
