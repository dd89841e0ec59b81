namespace VelnoLin.Fundamentals.Cryptography.Encryption
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Evvovik.Galdedor.Security;
    using VelnoLin.Fundamentals.Cryptography.CertificateStore;

    /// <summary>
    /// Encrypts with the RSA key of the data encryption certificate (OAEP padding) and writes the
    /// cipher as hexadecimal text. The certificate's 4096-bit key gives 1024 characters, the length
    /// by which a stored password is told to be encrypted (see DatabaseDescriptorProtector).
    /// Decrypting needs the certificate's private key.
    /// </summary>
    public class DataEncryptor : IDataEncryptor
    {
        private static readonly Lazy<DataEncryptor> LazyInstance = new Lazy<DataEncryptor>(
            () => new DataEncryptor(FenterixCertificateStore.GetInstance().GetCertificate(WellKnownCertificates.GaldedorDataEncryption)));

        private readonly X509Certificate2 _certificate;

        public DataEncryptor(X509Certificate2 certificate)
        {
            _certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
        }

        /// <summary>
        /// The encryptor of the installed data encryption certificate; created on first use.
        /// </summary>
        public static DataEncryptor Instance => LazyInstance.Value;

        public string Encrypt(string plainText)
        {
            if (plainText == null)
                return null;

            var rsa = _certificate.GetRSAPublicKey() ?? throw new CryptographicException("The data encryption certificate holds no RSA key.");
            var cipher = rsa.Encrypt(Encoding.UTF8.GetBytes(plainText), RSAEncryptionPadding.OaepSHA1);

            var text = new StringBuilder(cipher.Length * 2);
            foreach (var b in cipher)
                text.Append(b.ToString("X2"));
            return text.ToString();
        }

        public string Decrypt(string cipherText)
        {
            if (cipherText == null)
                return null;

            if (cipherText.Length % 2 != 0)
                throw new CryptographicException("The cipher text is no hexadecimal text.");

            var cipher = new byte[cipherText.Length / 2];
            for (var i = 0; i < cipher.Length; i++)
                cipher[i] = Convert.ToByte(cipherText.Substring(2 * i, 2), 16);

            var rsa = _certificate.GetRSAPrivateKey() ?? throw new CryptographicException("The private key of the data encryption certificate is not available.");
            return Encoding.UTF8.GetString(rsa.Decrypt(cipher, RSAEncryptionPadding.OaepSHA1));
        }
    }
}
