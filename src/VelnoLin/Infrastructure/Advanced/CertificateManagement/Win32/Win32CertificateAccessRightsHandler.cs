using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Advanced.CertificateManagement.Win32
{
    /// <summary>
    /// Reads and changes the access rules of a certificate's private key container (a CryptoAPI
    /// key of the machine key store), as the accounts that use the certificate need them.
    /// </summary>
    public sealed class Win32CertificateAccessRightsHandler : IDisposable
    {
        private X509Certificate2 _certificate;

        public Win32CertificateAccessRightsHandler(IntPtr certificateHandle)
        {
            _certificate = new X509Certificate2(certificateHandle);
        }

        public void Dispose()
        {
            _certificate?.Dispose();
            _certificate = null;
        }

        public IEnumerable<CryptoKeyAccessRule> GetPermissionForAccount(NTAccount ntAccount)
        {
            return GetRules(ntAccount).Where(rule => rule.AccessControlType == AccessControlType.Allow);
        }

        /// <summary>
        /// Whether one allowing rule of the account holds all of the rights.
        /// </summary>
        public bool DoesAccountHavePermission(NTAccount ntAccount, CryptoKeyRights rights)
        {
            return GetPermissionForAccount(ntAccount).Any(rule => (rule.CryptoKeyRights & rights) == rights);
        }

        /// <summary>
        /// Whether a denying rule of the account takes any of the rights.
        /// </summary>
        public bool DoesAccountHaveProhibition(NTAccount ntAccount, CryptoKeyRights rights)
        {
            return GetRules(ntAccount).Any(rule => rule.AccessControlType == AccessControlType.Deny && (rule.CryptoKeyRights & rights) != 0);
        }

        public void GrantPermissionForAccount(NTAccount ntAccount, CryptoKeyRights rights)
        {
            ChangeSecurity(security => security.AddAccessRule(new CryptoKeyAccessRule(ntAccount, rights, AccessControlType.Allow)));
        }

        public void DenyPermissionForAccount(NTAccount ntAccount, CryptoKeyRights rights)
        {
            ChangeSecurity(security => security.AddAccessRule(new CryptoKeyAccessRule(ntAccount, rights, AccessControlType.Deny)));
        }

        public void RemoveAllProhibitionsForAccount(NTAccount ntAccount)
        {
            ChangeSecurity(security => security.RemoveAccessRuleAll(new CryptoKeyAccessRule(ntAccount, CryptoKeyRights.FullControl, AccessControlType.Deny)));
        }

        private IEnumerable<CryptoKeyAccessRule> GetRules(NTAccount ntAccount)
        {
            return GetKeyContainerInfo().CryptoKeySecurity
                .GetAccessRules(true, true, typeof(NTAccount))
                .Cast<CryptoKeyAccessRule>()
                .Where(rule => Equals(rule.IdentityReference, ntAccount))
                .ToList();
        }

        /// <summary>
        /// Changes the key container's rules and writes them back to the container.
        /// </summary>
        private void ChangeSecurity(Action<CryptoKeySecurity> change)
        {
            var containerInfo = GetKeyContainerInfo();
            var security = containerInfo.CryptoKeySecurity;
            change(security);

            var parameters = new CspParameters(containerInfo.ProviderType, containerInfo.ProviderName, containerInfo.KeyContainerName)
            {
                Flags = CspProviderFlags.UseExistingKey | (containerInfo.MachineKeyStore ? CspProviderFlags.UseMachineKeyStore : CspProviderFlags.NoFlags),
                KeyNumber = (int)containerInfo.KeyNumber,
                CryptoKeySecurity = security
            };
            using (new RSACryptoServiceProvider(parameters))
            {
                // Opening the existing container with the rules stores them.
            }
        }

        private CspKeyContainerInfo GetKeyContainerInfo()
        {
            if (_certificate == null)
                throw new ObjectDisposedException(nameof(Win32CertificateAccessRightsHandler));

            if (!(_certificate.PrivateKey is ICspAsymmetricAlgorithm key))
                throw new InvalidOperationException($"The certificate '{_certificate.Thumbprint}' has no CryptoAPI private key.");

            return key.CspKeyContainerInfo;
        }
    }
}
