/*
 * Applies XSLT stylesheets to configuration input and returns the result as an XmlDocument. The
 * INI path first resolves a converter from the container to turn the INI file into XML, then
 * applies one stylesheet. Both template overloads apply another stylesheet, one reading the input
 * by file name and one from an in-memory document. Each call loads and compiles its stylesheet
 * anew, writes the output into a string and parses that string, so the output must be well-formed
 * XML with a single root element.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;
using System;
using System.Xml;
using System.Xml.Xsl;
using VelnoLin.Tools.Extensions.Configuration.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using System.Xml.XPath;
using System.IO;
using System.Text;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class Transformer : ITransformer
    {
        #region Constructor
        public Transformer(
            IFenterixContainer container,
            ILoggerService loggerService
            )
        {
            // The container is required because TransformIniTemplate resolves the converter from
            // it on every call; loggerService is not checked.
            Assertion.NotNull(container, () => container);
            _container = container;
            if (_logger == null)
            {
                _logger = loggerService.GetLogger(GetType());
            }
        }
        #endregion

        #region Methods

        public XmlDocument TransformIniTemplate(string iniFileName)
        {
            // Resolved per call rather than in the constructor, so each transform gets whatever
            // registration the container holds at that moment.
            var iniToXmlConverter = _container.Resolve<IIniToXmlConverter>();
            var xmlConfig = iniToXmlConverter.Convert(iniFileName);
            var transform = "MediaParser\\TransformIni.xslt";

            // Compiled transform
            var xslTransformObj = new XslCompiledTransform();
            // The first argument disables the XSLT document() function and the second enables
            // embedded script blocks; a stylesheet relying on document() fails to load or run.
            var readerSettings = new XsltSettings(false, true);
            // The URL resolver lets xsl:import and xsl:include inside the stylesheet be located.
            xslTransformObj.Load(transform, readerSettings, new XmlUrlResolver());

            // create outputstring
            var outputString = new StringBuilder();
            using (var writer = new StringWriter(outputString))
            {
                var xmlTextWriter = new XmlTextWriter(writer);
                xslTransformObj.Transform(xmlConfig, xmlTextWriter);
            }

            // set output to XML doc
            var doc = new XmlDocument();
            // Throws XmlException when the transform output is not a single well-formed document,
            // for example text-only output.
            doc.LoadXml(outputString.ToString());

            return doc;
        }

        public XmlDocument TransformXmlTemplate(string xmlFileName)
        {
            var transform = "MediaParser\\TransformTemplates.xslt";

            // Compiled transform
            var xslTransformObj = new XslCompiledTransform();
            var readerSettings = new XsltSettings(false, true);
            xslTransformObj.Load(transform, readerSettings, new XmlUrlResolver());

            // create outputstring
            var outputString = new StringBuilder();
            using (var writer = new StringWriter(outputString))
            {
                var xmlTextWriter = new XmlTextWriter(writer);
                // This overload reads the input by file name or URI, so a missing file fails
                // inside Transform.
                xslTransformObj.Transform(xmlFileName, xmlTextWriter);
            }

            // set output to XML doc
            var doc = new XmlDocument();
            doc.LoadXml(outputString.ToString());

            return doc;
        }

        public XmlDocument TransformXmlTemplate(XmlDocument xmlDoc)
        { 
            var transform = "MediaParser\\TransformTemplates.xslt";

            // Compiled transform
            var xslTransformObj = new XslCompiledTransform();
            var readerSettings = new XsltSettings(false, true);
            xslTransformObj.Load(transform, readerSettings, new XmlUrlResolver());

            // create outputstring
            var outputString = new StringBuilder();
            using (var writer = new StringWriter(outputString))
            {
                var xmlTextWriter = new XmlTextWriter(writer);
                // Transforms the caller's document in memory; it is only read, and the result is a
                // new document.
                xslTransformObj.Transform(xmlDoc, xmlTextWriter);
            }

            // set output to XML doc
            var doc = new XmlDocument();
            doc.LoadXml(outputString.ToString());

            return doc;
        }

        #endregion

        #region Fields
        IFenterixContainer _container;
        ILogger _logger;
        #endregion
    }
}
