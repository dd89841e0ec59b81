using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Advanced.CertificateManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Business.Provisioning.Helper;

namespace VelnoLin.Business.Provisioning.Operations
{
  /// <summary>
  /// This operations class is used to install a certificate to an existing installation.
  /// This class is able to perform the following operations:
  /// <list type="bullet">
  /// <item>Installation of certificate to the local machine.</item>
  /// <item>Granting of rights to the private key of the installed certificate.</item>
  /// <item>Binding of certificate to the corresponding SSL port.</item>
  /// <item>Checking whether the certificate is already installed on the local machine.</item>
  /// <item>Checking whether the certificate is already bound to the given port.</item>
  /// </list>
  /// </summary>
  public abstract class InstallCertificateOperations
  {
    /// <summary>
    /// Installs a certificate in the local machine's certificate store and grants the required rights to its private key. Also will it bind the certificate to the given SSL ports.
    /// </summary>
    /// <param name="request">This request object contains the certificate, password, thumbprint and more.</param>
    /// <param name="cancellationToken">A token to enable cancellation of method.</param>
    public static void InstallCertificate(IInstallCertificate request, CancellationToken cancellationToken)
    {
      InstallCertificateValidation.Assert(request);
      cancellationToken.ThrowIfCancellationRequested();

      byte[] certificate = LoadCertificate(request);
      // Bindings are removed before the certificate so no port points at a thumbprint that is
      // about to leave the store; this also fails early if another certificate holds a port.
      TryDeleteCertificatePortBindings(request, cancellationToken);

      cancellationToken.ThrowIfCancellationRequested();
      // An installed copy is removed first so the install always starts from an absent
      // certificate.
      RemoveCertificateIfInstalledOnLocalMachine(request, certificate);

      cancellationToken.ThrowIfCancellationRequested();
      InstallCertificateOnLocalMachine(request, certificate);
      // Binding needs the certificate already in the store, so it must follow the install.
      TryBindCertificatePorts(request, cancellationToken);

      cancellationToken.ThrowIfCancellationRequested();
      // Rights are granted last, once the key exists in the store; no cancellation check sits
      // between install and binding, so both run together.
      GrantPermissionToCertificate(request);
    }

    /// <summary>
    /// Removes the certificate's port bindings and the certificate from the local machine's certificate store.
    /// </summary>
    /// <param name="request">This request object contains the certificate and password.</param>
    /// <param name="cancellationToken">A token to enable cancellation of method.</param>
    public static void UninstallCertificate(IInstallCertificate request, CancellationToken cancellationToken)
    {
      InstallCertificateValidation.Assert(request);

      cancellationToken.ThrowIfCancellationRequested();
      byte[] certificate = LoadCertificate(request);
      cancellationToken.ThrowIfCancellationRequested();
      // Bindings go before the certificate, as in install, so no port is left bound to a removed
      // thumbprint.
      TryDeleteCertificatePortBindings(request, cancellationToken);
      cancellationToken.ThrowIfCancellationRequested();
      RemoveCertificateIfInstalledOnLocalMachine(request, certificate);
    }

    private static void GrantPermissionToCertificate(IInstallCertificate request)
    {
      // Each descriptor is applied in turn; the first failure stops the loop and leaves earlier
      // grants in place.
      foreach (CertificateRightsDescriptor certificateRightsDescriptor in request.CertificateRights)
      {
        NTAccount ntAccount = certificateRightsDescriptor.WindowsAccountDescriptor.ToNTAccount();
        CertificateHandler.GrantPermissionToCertificate(request.CertificateThumbPrint, ntAccount, certificateRightsDescriptor.KeyRights);
      }
    }

    private static void InstallCertificateOnLocalMachine(IInstallCertificate request, byte[] certificate)
    {
      string errorDetails;
      CertificateHandler.InstallCertificateToLocalMachine(certificate, request.CertificatePassword, out errorDetails);
      if (!string.IsNullOrEmpty(errorDetails))
      {
        throw new ProvisioningException("Cannot install certificate. " + errorDetails);
      }
    }

    private static void RemoveCertificateIfInstalledOnLocalMachine(IInstallCertificate request, byte[] certificate)
    {
      string errorDetails;
      // The check goes by thumbprint, while removal uses the loaded certificate bytes and
      // password.
      bool isCertificateInstalled = CertificateHandler.IsCertificateInstalledInLocalMachine(request.CertificateThumbPrint, out errorDetails);
      if (!string.IsNullOrEmpty(errorDetails))
      {
        throw new ProvisioningException("Cannot check whether certificate is installed. " + errorDetails);
      }

      // Nothing installed means nothing to remove, which keeps uninstall repeatable.
      if (!isCertificateInstalled)
      {
        return;
      }

      CertificateHandler.RemoveCertificateFromLocalMachine(certificate, request.CertificatePassword, out errorDetails);
      if (!string.IsNullOrEmpty(errorDetails))
      {
        throw new ProvisioningException("Cannot remove certificate. " + errorDetails);
      }
    }

    /// <summary>
    /// The certificate is read from an assembly the request points to, so the assembly must load
    /// before the certificate can.
    /// </summary>
    private static byte[] LoadCertificate(IInstallCertificate request)
    {
      string errorDetails;
      var assembly = CertificateHelper.LoadAssembly(request, out errorDetails);
      if (!string.IsNullOrEmpty(errorDetails))
      {
        throw new ProvisioningException("Cannot load certificate assembly. " + errorDetails);
      }

      var certificate = CertificateHelper.LoadCertificate(request, assembly, out errorDetails);
      if (!string.IsNullOrEmpty(errorDetails))
      {
        throw new ProvisioningException("Cannot load certificate. " + errorDetails);
      }

      return certificate;
    }

    private static void TryDeleteCertificatePortBindings(IInstallCertificate request, CancellationToken cancellationToken)
    {
      var ports = request.SslPorts;
      // Ports are handled in order and an error stops the loop, so bindings on earlier ports may
      // already be gone.
      for (int index = 0; index < ports.Length; index++)
      {
        int port = ports[index];
        cancellationToken.ThrowIfCancellationRequested();
        string errorDetails;
        bool isCertificateBound = CertificateHandler.IsThisCertificateBoundToPort(port, request.CertificateThumbPrint, out errorDetails);
        if (!string.IsNullOrEmpty(errorDetails))
        {
          throw new ProvisioningException($"Cannot check whether this certificate is bound to port '{port}'. {errorDetails}");
        }

        // A port not bound to this thumbprint is left alone, but if another certificate holds it
        // the whole operation fails rather than replacing it.
        if (!isCertificateBound)
        {
          bool isBoundToAnyCertificate = CertificateHandler.IsAnyCertificateBoundToPort(port, out errorDetails);
          if (!string.IsNullOrEmpty(errorDetails))
          {
            throw new ProvisioningException($"Cannot check whether any certificate is bound to port '{port}'. {errorDetails}");
          }

          if (isBoundToAnyCertificate)
          {
            throw new ProvisioningException(string.Format("A third-party certificate is already bound to port '{0}'.", port));
          }

          // A free port needs no cleanup.
          continue;
        }

        CertificateHandler.DeleteCertificateBindingFromPort(port, out errorDetails);
        if (!string.IsNullOrEmpty(errorDetails))
        {
          throw new ProvisioningException($"Cannot delete certificate binding from port '{port}'. {errorDetails}");
        }
      }
    }

    private static void TryBindCertificatePorts(IInstallCertificate request, CancellationToken cancellationToken)
    {
      var ports = request.SslPorts;
      string errorMessage;
      // An empty port array binds nothing; a failure midway leaves earlier ports bound.
      for (int index = 0; index < ports.Length; index++)
      {
        int port = ports[index];
        cancellationToken.ThrowIfCancellationRequested();
        CertificateHandler.BindCertificateToPort(port, request.CertificateThumbPrint, out errorMessage);
        if (!string.IsNullOrEmpty(errorMessage))
        {
          throw new ProvisioningException("Cannot bind certificate to port. " + errorMessage);
        }
      }
    }
  }
}
