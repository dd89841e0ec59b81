using System.Collections.Generic;
using VelnoLin.Business.Provisioning.ProvisioningSteps;

namespace VelnoLin.Business.Provisioning.Contracts
{
  /// <summary>
  /// Interface IInstallCertificate
  /// </summary>
  public interface IInstallCertificate
  {
    /// <summary>
    /// Gets the certificate assembly.
    /// </summary>
    /// <value>The certificate assembly.</value>
    string CertificateAssembly { get; }

    /// <summary>
    /// Gets the certificate password.
    /// </summary>
    /// <value>The certificate password.</value>
    string CertificatePassword { get; }

    /// <summary>
    /// Gets the certificate resource.
    /// </summary>
    /// <value>The certificate resource.</value>
    string CertificateResource { get; }

    /// <summary>
    /// Gets the certificate rights.
    /// </summary>
    /// <value>The certificate rights.</value>
    IEnumerable<CertificateRightsDescriptor> CertificateRights { get; }

    /// <summary>
    /// Gets the certificate thumb print.
    /// </summary>
    /// <value>The certificate thumb print.</value>
    string CertificateThumbPrint { get; }

    /// <summary>
    /// Gets the ssl ports.
    /// </summary>
    /// <value>The ssl ports.</value>
    int[] SslPorts { get; }
  }
}
