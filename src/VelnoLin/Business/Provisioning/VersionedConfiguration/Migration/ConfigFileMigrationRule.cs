/*
 * Wraps a compiled XSLT stylesheet that migrates one named config file, with its parameters bound
 * once at construction. ApplyRule parses the XML text, transforms it into a memory stream and
 * reads the output back as a string.
 */
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Migration
{
    public class ConfigFileMigrationRule
    {
        private readonly XslCompiledTransform _transform;
        private readonly XsltArgumentList _xsltArgs;

        public string ConfigFileName { get; set; }
        public Version ValidForVersion { get; set; }
        
        public ConfigFileMigrationRule(string configFileName, IEnumerable<ConfigFileMigrationParameter> parameters, Version validForVersion, XslCompiledTransform transform)
        {
            if (String.IsNullOrWhiteSpace(configFileName))
            {
                throw new ArgumentException("configFileName");
            }

            ConfigFileName = configFileName;
            _xsltArgs = new XsltArgumentList();

            // Each parameter goes in with an empty namespace URI, so the stylesheet's xsl:param
            // names must have no namespace. AddParam throws if two parameters share a name.
            parameters.ForEach(param => _xsltArgs.AddParam(param.ParameterIdentifier, String.Empty, param.ParameterValue));

            ValidForVersion = validForVersion;
            _transform = transform;
        }
        public string ApplyRule(string xmlText)
        {
            // Whitespace-only text is also rejected before any parsing.
            if (String.IsNullOrWhiteSpace(xmlText))
            {
                throw new FileFormatException("The config file's content must not be empty.");
            }

            using (var memoryStream = new MemoryStream())
            {
                var xPathDoc = new XPathDocument(new StringReader(xmlText));

                _transform.Transform(xPathDoc, _xsltArgs, memoryStream);

                // Rewind after the transform has written, or ReadToEnd would start at the end and
                // return an empty string.
                memoryStream.Position = 0;

                return (new StreamReader(memoryStream)).ReadToEnd();
            }
        }
    }
}
