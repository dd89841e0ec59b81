namespace VelnoLin.Fundamentals.Cryptography.CertificateStore
{
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Finds the product's certificates by their well-known names (see
    /// Evvovik.Galdedor.Security.WellKnownCertificates).
    /// </summary>
    public interface IFenterixCertificateStore
    {
        /// <summary>
        /// Returns a new instance each call; the caller disposes it.
        /// </summary>
        X509Certificate2 GetCertificate(string name);
    }
}
