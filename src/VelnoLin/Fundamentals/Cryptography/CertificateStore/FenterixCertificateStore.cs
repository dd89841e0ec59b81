namespace VelnoLin.Fundamentals.Cryptography.CertificateStore
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Looks the certificates up in the personal stores ("My"), the machine's first, then the
    /// user's, where provisioning installs them. A certificate matches by its friendly name or by
    /// the common name of its subject; one with a private key is preferred.
    /// </summary>
    public class FenterixCertificateStore : IFenterixCertificateStore
    {
        private static readonly Lazy<FenterixCertificateStore> Instance = new Lazy<FenterixCertificateStore>(() => new FenterixCertificateStore());

        private static readonly StoreLocation[] Locations = { StoreLocation.LocalMachine, StoreLocation.CurrentUser };

        private FenterixCertificateStore()
        {
        }

        public static IFenterixCertificateStore GetInstance() => Instance.Value;

        public X509Certificate2 GetCertificate(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A certificate name is required.", nameof(name));

            foreach (var location in Locations)
            {
                var store = new X509Store(StoreName.My, location);
                try
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    var match = store.Certificates.Cast<X509Certificate2>()
                        .Where(certificate => certificate.FriendlyName == name || certificate.GetNameInfo(X509NameType.SimpleName, false) == name)
                        .OrderByDescending(certificate => certificate.HasPrivateKey)
                        .ThenByDescending(certificate => certificate.NotAfter)
                        .FirstOrDefault();
                    if (match != null)
                        return new X509Certificate2(match);
                }
                catch (CryptographicException)
                {
                    // A store that does not exist or cannot be opened holds no match.
                }
                finally
                {
                    store.Close();
                }
            }

            throw new CryptographicException($"The certificate '{name}' is not installed.");
        }
    }
}
