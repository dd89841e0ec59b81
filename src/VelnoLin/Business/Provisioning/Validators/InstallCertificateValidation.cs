using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// Validation logic for instance of <see cref="IInstallCertificate"/> on the client side
    /// </summary>
    public static class InstallCertificateValidation
    {
        /// <summary>
        /// Checks for the validity of the <see cref="IInstallCertificate"/>
        /// </summary>
        /// <param name="request">
        /// The implementation of <see cref="IInstallCertificate"/> to verify
        /// </param>
        public static void Assert(this IInstallCertificate request)
        {
            // The request is checked first because every later line dereferences it; each check
            // stops at the first failure, so later fields are not reported.
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.CertificateAssembly, () => request.CertificateAssembly);
            Assertion.NotNullOrWhiteSpace(request.CertificateResource, () => request.CertificateResource);
            Assertion.NotNullOrWhiteSpace(request.CertificateThumbPrint, () => request.CertificateThumbPrint);
            Assertion.NotNullOrWhiteSpace(request.CertificatePassword, () => request.CertificatePassword);
            Assertion.NotNull(request.CertificateRights, () => request.CertificateRights);
            // SslPorts itself is not null-checked, so a null array fails at Length rather than
            // through an assertion. An empty array passes with no ports checked.
            var sslPorts = request.SslPorts;
            for (var i = 0; i < sslPorts.Length; i++)
            {
                var sslPort = sslPorts[i];
                // Zero and negative ports are rejected; no upper bound is checked here.
                Assertion.IsTrue(sslPort > 0, "SSL port must be positive value. Actual value: '{0}'.", sslPort);
            }
        }
    }
}
