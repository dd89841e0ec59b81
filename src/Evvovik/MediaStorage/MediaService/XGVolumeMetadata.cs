/*
 * Turns an FBP parameter XML string into a VolumeHeader by reading volume dimensions, voxel sizes
 * and bit depths from the LibParams element. Every value is optional: a missing or unparsable size
 * or voxel size becomes 0, and bit depths fall back to 16 allocated and 12 stored. A well-formed
 * document with odd values therefore yields a header rather than an exception.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.MediaStorage.MediaService
{
    public class XGVolumeMetadata
    {
        public static VolumeHeader BuildVolumeHeader(string fbpParamsXml)
        {
            XPathDocument docProperties;
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            // DTD processing is off and no resolver is set, so the string cannot pull in external
            // entities; a null argument throws from StringReader.
            using (var reader = XmlReader.Create(new StringReader(fbpParamsXml), readerSettings))
                docProperties = new XPathDocument(reader);
            int sizeX = GetIntValue("/FBPParams/LibParams/VolSizeX", docProperties) ?? 0;
            int sizeY = GetIntValue("/FBPParams/LibParams/VolSizeY", docProperties) ?? 0;
            int sizeZ = GetIntValue("/FBPParams/LibParams/VolSizeZ", docProperties) ?? 0;

            double voxelSizeX = GetDoubleValue("/FBPParams/LibParams/VoxelSizeX", docProperties) ?? 0.0;
            double voxelSizeY = GetDoubleValue("/FBPParams/LibParams/VoxelSizeY", docProperties) ?? 0.0;
            double voxelSizeZ = GetDoubleValue("/FBPParams/LibParams/VoxelSizeZ", docProperties) ?? 0.0;

            // These XPaths lack the leading slash but still resolve from the document root,
            // because the navigator starts at the root node.
            int bitsAllocated = GetIntValue("FBPParams/LibParams/BitsAllocated", docProperties) ?? 16;
            int bitsStored = GetIntValue("FBPParams/LibParams/BitsStored", docProperties) ?? 12;

            return new VolumeHeader(sizeX, sizeY, sizeZ, voxelSizeX, voxelSizeY, voxelSizeZ, bitsAllocated, bitsStored);
        }

        private static string GetStringValue(string xpath, XPathDocument docProperties)
        {
            var node = docProperties.CreateNavigator().SelectSingleNode(xpath);
            // InnerXml returns the element's content including any child markup, which then fails
            // the numeric parse and yields null.
            if (node != null)
                return node.InnerXml;
            return null;
        }

        private static double? GetDoubleValue(string xpath, XPathDocument docProperties)
        {
            double result;
            string value = GetStringValue(xpath, docProperties);
            // NumberStyles.Any with the invariant culture accepts a sign, exponent and thousands
            // separators. '0.125' parses as 0.125, while '0,125' is read as 125 because the comma
            // counts as a group separator.
            if (value == null || !double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                return null;
            return result;
        }

        private static int? GetIntValue(string xpath, XPathDocument docProperties)
        {
            int result;
            string value = GetStringValue(xpath, docProperties);
            if (value == null || !int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                return null;
            return result;
        }
    }
}
