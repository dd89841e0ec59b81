/*
 * Reads the XML descriptors of an XG volume folder: desc.xml, which lists the slice files, and
 * Properties.xml, which carries a parameter block as an attribute string. Slice paths come back
 * sorted by their PMNAME index and joined to the folder, ready to be streamed in that order.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Infrastructure.Core;

namespace Evvovik.MediaStorage.MediaService
{
    public class ServerSideXGVolumeProcessing
    {
        public static System.Collections.Generic.IList<string> ParseDescXml(string path)
        {
            var doc = XDocument.Load(Path.Combine(path, "desc.xml"));

            var headerQuery = from e in doc.XPathSelectElements("/FOLDERDESC/BLOBs/BLOB")
                              select new { Index = (int?)e.Attribute("PMNAME"), FileName = (string)e.Attribute("FILENAME") };

            var firstQueryResult = headerQuery.ToArray();
            // Any BLOB without a PMNAME or with a blank FILENAME rejects the whole file. A PMNAME
            // that is present but not an integer throws FormatException from the int? cast when
            // the query runs on the line above.
            if (firstQueryResult.Any(it => it.Index == null || string.IsNullOrWhiteSpace(it.FileName)))
                throw new InvalidDataException(
                    "BLOB(s) with missing FILENAME or PMNAME found");

            // BLOBs (PMNAME 2, b.raw) and (1, a.raw) give [path\a.raw, path\b.raw]; equal indices
            // keep document order because OrderBy is stable.
            return firstQueryResult.OrderBy(it => it.Index.Value).Select(it => Path.Combine(path, it.FileName)).ToArray();
        }

        public static string GetFbpParamsXml(string volumePath)
        {
            var doc = XDocument.Load(Path.Combine(volumePath, "Properties.xml"));
            // A missing property falls back to an empty element, so the method returns null
            // instead of throwing.
            var headerQuery = doc.XPathSelectElement("/PROPERTY_INFORMATION/PROPERTIES/PROPERTY[@name='NGDataDescription']") ?? new XElement("PROPERTY");
            return (string)headerQuery.Attribute("value");
        }

        public static bool IsCompressed(string firstSlice)
        {
            string extension = Path.GetExtension(firstSlice);
            // This is a case-sensitive match on the last extension only: 'x.raw.gz' counts, 'x.GZ'
            // does not.
            return extension == ".gz";
        }

        private static string SinglePath(string path)
        {
            string descXmlFilePath = Path.Combine(path, "desc.xml");
            if (!File.Exists(descXmlFilePath))
                return null;

            using (FileStream fileStream = File.OpenRead(descXmlFilePath))
            using (var reader = XmlReader.Create(fileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                var navigator = new XPathDocument(reader);
                // Unlike ParseDescXml, this returns null for a missing desc.xml and reads only the
                // first child's FILENAME, which comes back as an empty string when the attribute
                // is absent.
                XPathNavigator blobsNode = navigator.CreateNavigator().SelectSingleNode("/FOLDERDESC/BLOBs");
                if (blobsNode != null && blobsNode.HasChildren)
                {
                    blobsNode.MoveToFirstChild();
                    return blobsNode.GetAttribute("FILENAME", string.Empty);
                }
            }
            return null;
        }
    }
}
