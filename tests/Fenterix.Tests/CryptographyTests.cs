using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using VelnoLin.Fundamentals.Cryptography;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Fundamentals.Cryptography.Signature;
using Xunit;

namespace Fenterix.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void APasswordVerifiesAgainstItsSaltedHashAndNoOtherDoes()
        {
            // The service password tool stores the hash string; the admin password tool stores
            // the hash bytes as Base64. Both forms verify.
            var serviceHash = PasswordHasher.CreateSaltedHashString("S3cret!");
            var adminHash = Convert.ToBase64String(PasswordHasher.CreateSaltedHash("S3cret!"));

            Assert.NotEqual(serviceHash, adminHash);
            Assert.True(PasswordHasher.VerifySaltedHashString("S3cret!", serviceHash));
            Assert.True(PasswordHasher.VerifySaltedHashString("S3cret!", adminHash));
            Assert.False(PasswordHasher.VerifySaltedHashString("s3cret!", serviceHash));
        }

        [Fact]
        public void TextThatIsNoSaltedHashVerifiesNoPassword()
        {
            Assert.False(PasswordHasher.VerifySaltedHashString("S3cret!", null));
            Assert.False(PasswordHasher.VerifySaltedHashString("S3cret!", "S3cret!"));
            Assert.False(PasswordHasher.VerifySaltedHashString("S3cret!", Convert.ToBase64String(new byte[12])));
            Assert.False(PasswordHasher.VerifySaltedHashString(null, PasswordHasher.CreateSaltedHashString("S3cret!")));
        }

        [Fact]
        public void ADatabasePasswordIsEncryptedLongEnoughToBeToldFromPlainTextAndDecryptedBack()
        {
            var encryptor = new DataEncryptor(TestCertificates.DataEncryption());

            var cipher = encryptor.Encrypt("dbUserPassword");

            // DatabaseDescriptorProtector takes shorter values for plain text.
            Assert.Equal(1024, cipher.Length);
            Assert.NotEqual(cipher, encryptor.Encrypt("dbUserPassword"));
            Assert.Equal("dbUserPassword", encryptor.Decrypt(cipher));
            Assert.Null(encryptor.Encrypt(null));
            Assert.Null(encryptor.Decrypt(null));
        }

        [Fact]
        public void DecryptingNeedsThePrivateKey()
        {
            var certificate = TestCertificates.DataEncryption();
            var cipher = new DataEncryptor(certificate).Encrypt("dbUserPassword");

            var publicOnly = new DataEncryptor(new X509Certificate2(certificate.RawData));

            Assert.Throws<CryptographicException>(() => publicOnly.Decrypt(cipher));
        }

        [Fact]
        public void ASignedConfigurationChecksOnlyUnchangedAndWithItsCertificate()
        {
            var certificate = TestCertificates.DataEncryption();
            var document = new XmlDocument();
            document.LoadXml("<HipaaConfiguration><IsActive>true</IsActive></HipaaConfiguration>");

            XmlSignatureHandler.SignXmlDocument(document, certificate);

            // The configuration serializer stores the signed text and checks it when it loads it.
            var loaded = new XmlDocument();
            loaded.LoadXml(document.OuterXml);
            Assert.True(XmlSignatureHandler.CheckXmlSignature(loaded, certificate));
            Assert.False(XmlSignatureHandler.CheckXmlSignature(loaded, TestCertificates.Other()));

            loaded.DocumentElement["IsActive"].InnerText = "false";
            Assert.False(XmlSignatureHandler.CheckXmlSignature(loaded, certificate));

            var unsigned = new XmlDocument();
            unsigned.LoadXml("<HipaaConfiguration><IsActive>true</IsActive></HipaaConfiguration>");
            Assert.False(XmlSignatureHandler.CheckXmlSignature(unsigned, certificate));
        }
    }
}
