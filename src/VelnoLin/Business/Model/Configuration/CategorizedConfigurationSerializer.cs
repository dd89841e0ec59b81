/*
 * Converts configuration objects to and from UTF-8 XML bytes, with the text conversion done by the
 * shared XmlStringSerializer. Types marked with RequiresSignatureAttribute get extra handling: on
 * serialization the XML is signed with a certificate fetched by name from the certificate store,
 * and on deserialization that signature must verify before any object is built. Both directions
 * look up the attribute through the same helper, so a type is either signed and checked both ways
 * or not at all.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Cryptography.Signature;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Model.Configuration;

/// <summary>
///     Handles the serialization and deserialization of configurations for the client.
/// </summary>
public class CategorizedConfigurationSerializer
{
    private readonly ILogger _logger = LoggerService.GetInstance().GetLogger(typeof(CategorizedConfigurationSerializer));
    private readonly XmlStringSerializer _xmlStringSerializer = new();
    /// <summary>
    /// The UTF-8 preamble decoded as text is the single character U+FEFF, which Deserialize
    /// compares against the start of the decoded input.
    /// </summary>
    private readonly string _utf8Bom = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

    /// <summary>
    ///     Deserializes a given XML-string with all elements defined in the type-parameter.
    /// </summary>
    /// <param name="bytes"> The bytes of the serialized configuration. </param>
    /// <param name="type">The type of the configuration.</param>
    /// <returns>The deserialized configuration.</returns>
    public object Deserialize(byte[] bytes, Type type)
    {
        //get the string from the byte array
        var xmlString = Encoding.UTF8.GetString(bytes);

        //strip the bom from the xml string
        if (xmlString.StartsWith(_utf8Bom, StringComparison.Ordinal))
            xmlString = xmlString.Remove(0, _utf8Bom.Length);

        // The signature is checked before deserializing, so a marked type with a missing or
        // altered signature throws instead of producing an object.
        var requiresSignatureAttribute = GetRequiresSignatureAttribute(type);
        if (requiresSignatureAttribute != null)
        {
            // The certificate is disposed when the using block ends, on both the success path and
            // the throw path.
            using (X509Certificate2 signingCertificate =
                   FenterixCertificateStore.GetInstance().GetCertificate(requiresSignatureAttribute.SigningCertificateName))
            {
                var xmlDocument = new XmlDocument();
                // Malformed XML throws XmlException here, before any signature check runs.
                xmlDocument.LoadXml(xmlString);

                if (!XmlSignatureHandler.CheckXmlSignature(xmlDocument, signingCertificate))
                {
                    // Building the error message requires the type to have a parameterless
                    // constructor and to implement IVersionableConfiguration; otherwise this line
                    // throws instead of the SerializationException.
                    var typeIdentifier = ((IVersionableConfiguration)Activator.CreateInstance(type)).TypeIdentifier;
                    var errorMessage = $"The configuration {typeIdentifier} couldn't be deserialized. Reason: Missing or invalid signature.";
                    _logger.Error(errorMessage);
                    throw new SerializationException(errorMessage);
                }
            }
        }

        // Types without the attribute reach this line with no signature check.
        return _xmlStringSerializer.Deserialize(xmlString, type);
    }

    /// <summary>
    ///     Serializes a configuration.
    /// </summary>
    /// <param name="config">The configuration that should be serialized.</param>
    /// <returns>The serialized configuration.</returns>
    public byte[] Serialize(object config)
    {
        // A null config yields an empty array rather than an exception.
        if (config == null) return Array.Empty<byte>();

        var xmlString = _xmlStringSerializer.Serialize(config);

        var requiresSignatureAttribute = GetRequiresSignatureAttribute(config.GetType());
        if (requiresSignatureAttribute != null)
        {
            using (X509Certificate2 signingCertificate = FenterixCertificateStore.GetInstance()
                       .GetCertificate(requiresSignatureAttribute.SigningCertificateName))
            {
                try
                {
                    var xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(xmlString);
                    XmlSignatureHandler.SignXmlDocument(xmlDocument, signingCertificate);

                    // Encoding.GetBytes writes no BOM, so the signed output starts directly with
                    // the XML.
                    return Encoding.UTF8.GetBytes(xmlDocument.OuterXml);
                }
                catch (Exception e)
                {
                    // Only failures while loading or signing are wrapped, and only the original
                    // message is kept; errors from the certificate lookup above pass through
                    // unwrapped.
                    var typeIdentifier = ((IVersionableConfiguration)Activator.CreateInstance(config.GetType())).TypeIdentifier;
                    var errorMessage =
                        $"The configuration {typeIdentifier} couldn't be signed. Reason: {e.Message}";
                    _logger.Error(errorMessage);
                    throw new SerializationException(errorMessage);
                }
            }
        }

        return Encoding.UTF8.GetBytes(xmlString);
    }

    private RequiresSignatureAttribute GetRequiresSignatureAttribute(Type configType)
    {
        // Returns null when the type carries no such attribute.
        return Attribute.GetCustomAttribute(configType, typeof(RequiresSignatureAttribute)) as RequiresSignatureAttribute;
    }
}
