/*
 * Pairs a Windows account descriptor with a set of crypto key rights, so provisioning can carry
 * which account gets which key permissions; both are fixed at construction.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using VelnoLin.Infrastructure.Core;
    using System.Security.AccessControl;

    public class CertificateRightsDescriptor
    {
        private readonly WindowsAccountDescriptor _windowsAccountDescriptor;
        private readonly CryptoKeyRights _keyRights;

        /// <summary>
        /// Neither argument is checked, so a null account descriptor is stored and returned as is.
        /// </summary>
        public CertificateRightsDescriptor(WindowsAccountDescriptor windowsAccountDescriptor, CryptoKeyRights keyRights)
        {
            _windowsAccountDescriptor = windowsAccountDescriptor;
            _keyRights = keyRights;
        }

        public WindowsAccountDescriptor WindowsAccountDescriptor { get { return _windowsAccountDescriptor; } }

        public CryptoKeyRights KeyRights { get { return _keyRights; } }
    }
}
