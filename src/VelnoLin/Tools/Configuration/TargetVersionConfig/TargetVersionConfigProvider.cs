/*
 * Reads target-version data from an XML file whose root element is targetVersion and builds a
 * TargetVersionConfig from six of its attributes. Attribute names are matched ignoring case. Any
 * failure, from a missing file to a missing attribute, surfaces as one
 * TargetVersionProviderException carrying the path and the inner message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace VelnoLin.Tools.Configuration.TargetVersionConfig
{
    public static class TargetVersionConfigProvider
    {
        private static string TargetVersionElementName = "targetVersion";

        public static Configuration.TargetVersionConfig.TargetVersionConfig LoadTargetVersionConfig(string targetVersionConfigFilePath)
        {
            try
            {
                // The XName cast from a plain string has no namespace, so a root element in an XML
                // namespace does not match and the null check fires.
                var targetVersionEle = XDocument.Load(targetVersionConfigFilePath).Element((XName)TargetVersionElementName);
                if (targetVersionEle == null)
                    throw new TargetVersionProviderException("Cannot find element " + TargetVersionElementName);

                var attributes = targetVersionEle.Attributes().ToList();

                return new Configuration.TargetVersionConfig.
                    TargetVersionConfig(attributes.GetAttributeValueByNameIgnoreCase("PackageId"),
                        attributes.GetAttributeValueByNameIgnoreCase("Package"),
                        attributes.GetAttributeValueByNameIgnoreCase("VersionId"),
                        attributes.GetAttributeValueByNameIgnoreCase("Version"),
                        attributes.GetAttributeValueByNameIgnoreCase("Tenant"),
                        attributes.GetAttributeValueByNameIgnoreCase("DbVersion"));
            }
            catch (Exception ex)
            {
                // This also catches the exception thrown above, nesting its message after the
                // path; only the message survives, not the inner exception.
                throw new TargetVersionProviderException($"Could not provide info from TargetVersionConfigFilePath='{targetVersionConfigFilePath}'. Reason='{ex.Message}'");
            }
        }

        internal static string GetAttributeValueByNameIgnoreCase(this IList<XAttribute> attributes, string attribute)
        {
            try
            {
                // Single throws on zero matches and on case variants such as PackageId and
                // packageid; names compare whole, so "Package" never matches "PackageId".
                return attributes.Single(x =>
                    string.Equals(x.Name.LocalName, attribute, StringComparison.InvariantCultureIgnoreCase)).Value;
            }
            catch (Exception ex)
            {
                throw new Exception("Cannot get " + attribute + " from attributes. Reason='" + ex.Message + "'");
            }
        }
    }
}
