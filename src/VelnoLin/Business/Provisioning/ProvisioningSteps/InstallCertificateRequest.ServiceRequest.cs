/*
 * Holds the values for installing a certificate: the assembly and resource that supply it, its
 * thumbprint and password, and a port. It renders them for logging.
 */
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public partial class InstallCertificateRequest : IActionRequest, IRequest
    {
        /// <summary>
        /// Values are stored exactly as given; nothing here checks or trims them.
        /// </summary>
        public InstallCertificateRequest(
            string certificateAssembly,
            string certificateResource,
            string certificateThumbPrint,
            string certificatePassword,
            int sslPort)
        {
            CertificateAssembly = certificateAssembly;
            CertificateResource = certificateResource;
            CertificateThumbPrint = certificateThumbPrint;
            CertificatePassword = certificatePassword;
            SslPort = sslPort;
        }

        /// <summary>
        /// The log text includes the assembly, resource, port and thumbprint but leaves out
        /// CertificatePassword.
        /// </summary>
        public string ToLogMessageInternal()
        {
            return
                $"Certificate assembly: '{this.CertificateAssembly}'. " +
                $"Certificate resource: '{this.CertificateResource}'. " +
                $"Port: '{this.SslPort}'. " +
                $"Certificate thumbprint: '{this.CertificateThumbPrint}'.";
        }
    }
}
