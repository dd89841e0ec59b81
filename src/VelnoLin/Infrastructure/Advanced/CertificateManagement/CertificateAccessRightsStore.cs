/*
 * Opens a certificate store read-only, finds one certificate by thumbprint, and wraps that
 * certificate's handle in a Win32 access-rights handler. Callers then read, grant and deny key
 * access rules for NT accounts through that handler. Every permission method forwards to the
 * handler and relies on the constructor having completed. Dispose releases the store, then the
 * handler, then the certificate, and nulls the fields, so a second call does nothing.
 */
using VelnoLin.Infrastructure.Advanced.CertificateManagement.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Advanced.CertificateManagement
{
    public class CertificateAccessRightsStore : IDisposable
    {
        private X509Certificate2 _certificate;
        private Win32CertificateAccessRightsHandler _certificateAccessRightsHandler;
        private X509Store _store;

        public CertificateAccessRightsStore(string thumbPrint, StoreName storeName, StoreLocation storeLocation)
        {
            _store = new X509Store(storeName, storeLocation);
            // The store is only searched here, never written, so ReadOnly is enough.
            _store.Open(OpenFlags.ReadOnly);
            // Throws CertificateNotFoundException when no certificate matches, so no handler is
            // created.
            _certificate = DoGetCertificate(thumbPrint);
            // The handler works on the certificate's handle, so the certificate must outlive it;
            // Dispose releases the handler before the certificate.
            _certificateAccessRightsHandler = new Win32CertificateAccessRightsHandler(_certificate.Handle);
         }

        public void Dispose()
        {
            if (_store != null)
                _store.Dispose();

            if (_certificateAccessRightsHandler != null)
                _certificateAccessRightsHandler.Dispose();

            if (_certificate != null) 
                _certificate.Dispose();

            _store = null;
            _certificate = null;
            _certificateAccessRightsHandler = null;
        }

        /// <summary>
        /// Adds a permission to the certificate for the specified NT account
        /// </summary>
        public void GrantPermission(NTAccount ntAccount, CryptoKeyRights rights)
        {
            // Deny entries are cleared first so an earlier prohibition does not stay alongside the
            // new grant.
            _certificateAccessRightsHandler.RemoveAllProhibitionsForAccount(ntAccount);
            // Returning early when the rights are already held avoids adding a duplicate rule.
            if (_certificateAccessRightsHandler.DoesAccountHavePermission(ntAccount, rights)) return;
            _certificateAccessRightsHandler.GrantPermissionForAccount(ntAccount, rights);
        }

        /// <summary>
        /// Determines if an NT account has a particular right to the certificate
        /// </summary>
        public bool HasPermission(NTAccount ntAccount, CryptoKeyRights rights)
        {
            return _certificateAccessRightsHandler.DoesAccountHavePermission(ntAccount, rights);
        }

        /// <summary>
        /// Gets the rights of an NT account for the certificate
        /// </summary>
        public IEnumerable<CryptoKeyAccessRule> GetPermissions(NTAccount ntAccount)
        {
            // ToArray evaluates the rules now, while the handler is still live, rather than when
            // the caller enumerates them.
            return _certificateAccessRightsHandler.GetPermissionForAccount(ntAccount).ToArray();
        }

        /// <summary>
        /// Denies the specified rights to the certificate for the specified NT account
        /// </summary>
        public void DenyPermission(NTAccount ntAccount, CryptoKeyRights rights)
        {
            _certificateAccessRightsHandler.DenyPermissionForAccount(ntAccount, rights);
        }

        public bool DoesAccountHaveProhibition(NTAccount ntAccount, CryptoKeyRights rights)
        {
            return _certificateAccessRightsHandler.DoesAccountHaveProhibition(ntAccount, rights);
        }
        
        private X509Certificate2 DoGetCertificate(string thumbPrint)
        {
            var foundCert = DoTryGetCertificate(thumbPrint);
            if (foundCert == null)
                throw new CertificateNotFoundException("The certificate with thumbprint '" + thumbPrint + "' was not found.");
            return foundCert;
        }

        private X509Certificate2 DoTryGetCertificate(string thumbPrint)
        {
            // With validOnly false, expired or untrusted certificates still match; FirstOrDefault
            // gives null when nothing matches.
            return _store.Certificates.Find(X509FindType.FindByThumbprint, thumbPrint, false).Cast<X509Certificate2>().FirstOrDefault();
        }
    }
}
