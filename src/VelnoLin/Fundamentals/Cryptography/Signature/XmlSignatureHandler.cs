namespace VelnoLin.Fundamentals.Cryptography.Signature
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Xml;

    /// <summary>
    /// Enveloped XML signatures (XML-DSig) over a whole document, made with the RSA key of a
    /// certificate.
    /// </summary>
    public static class XmlSignatureHandler
    {
        /// <summary>
        /// Appends the signature element to the document element. The certificate must hold its
        /// private key.
        /// </summary>
        public static void SignXmlDocument(XmlDocument xmlDocument, X509Certificate2 certificate)
        {
            if (xmlDocument?.DocumentElement == null)
                throw new ArgumentException("The document has no element to sign.", nameof(xmlDocument));
            if (certificate == null)
                throw new ArgumentNullException(nameof(certificate));

            var signedXml = new SignedXml(xmlDocument)
            {
                SigningKey = certificate.GetRSAPrivateKey() ?? throw new CryptographicException("The signing certificate holds no private RSA key.")
            };

            var reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);

            signedXml.ComputeSignature();
            xmlDocument.DocumentElement.AppendChild(xmlDocument.ImportNode(signedXml.GetXml(), true));
        }

        /// <summary>
        /// True only when the document carries exactly one signature and it was made with this
        /// certificate's key over the document as it is now.
        /// </summary>
        public static bool CheckXmlSignature(XmlDocument xmlDocument, X509Certificate2 certificate)
        {
            if (xmlDocument?.DocumentElement == null || certificate == null)
                return false;

            var signatures = xmlDocument.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                return false;

            var signedXml = new SignedXml(xmlDocument);
            try
            {
                signedXml.LoadXml((XmlElement)signatures[0]);
                return signedXml.CheckSignature(certificate, true);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
