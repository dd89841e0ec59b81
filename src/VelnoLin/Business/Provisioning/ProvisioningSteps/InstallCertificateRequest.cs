namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Describes a request for installing a certificate.
    /// </summary>
    public partial class InstallCertificateRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallCertificateRequest"/> class.
        /// </summary>
        /// <param name="certificateAssembly">
        /// Certificate assembly name.
        /// </param>
        /// <param name="certificateResource">
        /// Certificate resource name.
        /// </param>
        /// <param name="certificateThumbPrint">
        /// Certificate thumb print.
        /// </param>
        /// <param name="certificatePassword">
        /// Certificate password.
        /// </param>
        /// <param name="sslPort">
        /// SSL port.
        /// </param>
        /// <param name="useInternalShellExecution">
        /// Determines whether to use internal shell execution.
        /// </param>
        public InstallCertificateRequest(string certificateAssembly, string certificateResource, string certificateThumbPrint, string certificatePassword, int sslPort, bool useInternalShellExecution)
        {
            // These constructor checks are conditional on build symbols; in release builds only
            // the Assert extension enforces the same rules.
            Contract.Assert(string.IsNullOrWhiteSpace(certificateAssembly) == false, nameof(certificateAssembly));
            Contract.Assert(string.IsNullOrWhiteSpace(certificateResource) == false, nameof(certificateResource));
            Contract.Assert(string.IsNullOrWhiteSpace(certificateThumbPrint) == false, nameof(certificateThumbPrint));
            Contract.Assert(string.IsNullOrWhiteSpace(certificatePassword) == false, nameof(certificatePassword));
            // Zero and negative ports are rejected; the upper limit of 65535 is not checked here.
            Contract.Assert(sslPort > 0, $"SSL port must be positive value. Actual value: '{sslPort}'.");

            this.CertificateAssembly = certificateAssembly;
            this.CertificateResource = certificateResource;
            this.CertificateThumbPrint = certificateThumbPrint;
            this.CertificatePassword = certificatePassword;
            this.SslPort = sslPort;
            this.UseInternalShellExecution = useInternalShellExecution;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets an assembly name.
        /// </summary>
        public string CertificateAssembly { get; }

        /// <summary>
        /// Gets a resource name.
        /// </summary>
        public string CertificateResource { get; }

        /// <summary>
        /// Gets the certificate thumb print.
        /// </summary>
        public string CertificateThumbPrint { get; }

        /// <summary>
        /// Gets the certificate password.
        /// </summary>
        public string CertificatePassword { get; }

        /// <summary>
        /// Gets the SSL port.
        /// </summary>
        public int SslPort { get; }

        /// <summary>
        /// Gets a flag that determines whether to use internal shell execution.
        /// </summary>
        public bool UseInternalShellExecution { get; }

        #endregion
    }

    /// <summary>
    /// Defines extensions for <see cref="InstallCertificateRequest"/> class.
    /// </summary>
    public static class InstallCertificateRequestExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Asserts whether objects is valid.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this InstallCertificateRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.CertificateAssembly, () => request.CertificateAssembly);
            Assertion.NotNullOrWhiteSpace(request.CertificateResource, () => request.CertificateResource);
            Assertion.NotNullOrWhiteSpace(request.CertificateThumbPrint, () => request.CertificateThumbPrint);
            Assertion.NotNullOrWhiteSpace(request.CertificatePassword, () => request.CertificatePassword);
            // The port rule is repeated here so a request built without contract checking is still
            // rejected before installation.
            Assertion.IsTrue(request.SslPort > 0, "SSL port must be positive value. Actual value: '{0}'.", request.SslPort);
        }

        #endregion
    }
}
