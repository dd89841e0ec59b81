/*
 * Finds the folder holding the slice data of an XG volume on the media share. The composite root
 * folder name is read from an XML string in a TIFF tag of the stored file and zero-padded to six
 * characters. Composite folders under that root are then searched for a volume composite of the
 * requested kind. The search returns its slices component folder, or null when none matches.
 * Properties.xml files in each folder decide every match.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using BitMiracle.LibTiff.Classic;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;

namespace Evvovik.MediaStorage.MediaService
{
    public class XGVolumeRepository
    {
        #region Constants
        private const int FolderNameLength = 6; // dental station folder names are 6 chars
        private const int TiffTag_xmlString = 65001;
        private const TiffTag TifftagXmltag = (TiffTag)TiffTag_xmlString;
        /// <summary>
        /// Compared as exact strings against Properties.xml values, so case and braces must match.
        /// </summary>
        private const string GUID_COMPOSITE_VOLUME = "{C45CDEF0-48FE-4516-89A7-000000000002}";
        private const string GUID_COMPONENT_SLICES = "{C45CDEF0-48FE-4516-89A7-000000000012}";
        private const string PROPERTY_TYPE_ID = "NGTypeID";
        private const string PROPERTY_VOLUME_TYPE = "NGVolumeType";
        private const string PROPERTY_SERIES_ID = "NGSeriesID";
        private const string VOLUME_TYPE_DETAIL = "Detail";
        #endregion
        #region Fields
        private readonly string _mediaSharePath;
        #endregion

        public XGVolumeRepository(IMediaShare mediaShare)
        {
            // All virtual paths are resolved against this share path.
            _mediaSharePath = mediaShare.UncPath;
        }

        #region public methods
        /// <summary>
        /// With virtualPath "a\b\123.tif", the TIFF at share\a\b\123.tif is read. A DBRefID of "42"
        /// gives composite "000042", and the search runs under share\a\b\000042. An empty or null
        /// result from the search is returned as null.
        /// </summary>
        public string TryGetVolumeMainPath(string virtualPath, string fileType)
        {
            // create actual file path which can be used for file opening and path info.
            var filePath = Path.Combine(_mediaSharePath, virtualPath);

            // get the composite root folder name.
            // we need to open the tiff file for this.
            var composite = GetCompositeRoot(virtualPath, filePath);

            // virtualPath must contain a backslash; otherwise LastIndexOf returns -1 and Substring
            // throws. An empty composite leaves the search at the parent folder itself.
            var volumeMainPath = FindVolumeData(Path.Combine(Path.Combine(_mediaSharePath, virtualPath.Substring(0, virtualPath.LastIndexOf('\\'))), composite), TryGetSeriesId(fileType));
            if (!volumeMainPath.IsNullOrEmpty())
            {
                return volumeMainPath;
            }
            return null;
        }

        /// <summary>
        /// The file type must contain "XG.Volume" and be longer than nine characters; parsing
        /// starts at index 10, skipping the nine-character prefix and one separator. "XG.Volume_3"
        /// gives 3, while "XG.Volume" and "XG.Volume_" give null.
        /// </summary>
        private static int? TryGetSeriesId(string fileType)
        {
            int ret;
            if (fileType.Contains("XG.Volume") && fileType.Length > 9 && int.TryParse(fileType.Substring(10), out ret))
            {
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Reads the XML tag through LibTiff. If the tag is absent or does not have two values, the
        /// result is an empty string. If the XML has no DB element with DBRefID, a
        /// FenterixMissingDataException is thrown.
        /// </summary>
        private static string GetCompositeRoot(string virtualPath, string filePath)
        {
            using (var tif = Tiff.Open(filePath, "r"))
            {
                var field = tif.GetField(TifftagXmltag);
                if (field != null && field.Length == 2)
                {
                    // The second tag value holds the text; embedded null characters are removed
                    // first, or XDocument.Parse would reject them.
                    var elements = XDocument.Parse(field[1].ToString().Replace("\0", string.Empty)).Descendants("DB")
                                            .Where(item => item.Attribute("DBRefID") != null);
                    if (elements.Any())
                    {
                        // Uses the DBRefID attribute of the element, whatever its position.
                        string compositeValue = elements.First().Attribute("DBRefID").Value;
                        // Padding only lengthens values: "42" becomes "000042", while a value of
                        // seven or more characters is kept as is.
                        if (!compositeValue.IsNullOrEmpty() && compositeValue != "0")
                        {
                            // zero-pad (if needed)
                            while (compositeValue.Length < FolderNameLength)
                            {
                                compositeValue = compositeValue.Insert(0, "0");
                            }
                            return compositeValue;
                        }
                        else
                        {
                            // value is null or "0" -> take file name, since that will be correct as well
                            compositeValue = Path.GetFileNameWithoutExtension(virtualPath);
                            // zero-pad (if needed)
                            while (compositeValue.Length < FolderNameLength)
                            {
                                compositeValue = compositeValue.Insert(0, "0");
                            }
                            return compositeValue;
                        }
                    }

                    throw new FenterixMissingDataException("Composite root not found.");
                }
            }

            return string.Empty;
        }
        #endregion
        #region internal methods
        /// <summary>
        /// With a series id, only composites marked Detail with a matching NGSeriesID count;
        /// without one, only composites not marked Detail count. The first composite whose slices
        /// component is found wins, and null means no match.
        /// </summary>
        internal static string FindVolumeData(string path, int? detailSeriesId)
        {
            var searchFor = detailSeriesId != null;
            var extension = Path.GetExtension(path);
            if (!string.IsNullOrEmpty(extension))
            {
                path = path.Replace(extension, string.Empty);
            }

            // subdirs in parm are composite folders => check properties xml first
            var subDirs = Directory.GetDirectories(path);
            foreach (var subDir in subDirs)
            {
                var propertiesXml = Path.Combine(subDir, "Properties.xml");
                if (CheckPropertiesXml(propertiesXml, PROPERTY_TYPE_ID, GUID_COMPOSITE_VOLUME))
                {
                    // check properties.xml for VolumeType NGVolumeType="Detail"
                    var isDetail = CheckPropertiesXml(propertiesXml, PROPERTY_VOLUME_TYPE, VOLUME_TYPE_DETAIL);
                    if (searchFor == isDetail)
                    {
                        // if volume is detail, check seriesId
                        if (searchFor && (!CheckPropertiesXml(propertiesXml, PROPERTY_SERIES_ID, detailSeriesId.Value.ToString(CultureInfo.InvariantCulture))))
                        {
                            continue;
                        }

                        // A matching composite without a slices component does not end the search;
                        // the next folder is tried.
                        var result = CheckComponents(subDir);
                        if (!string.IsNullOrEmpty(result))
                        {
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only folders whose names start with "Cn_" or "Component_", in any case, are checked. The
        /// first one marked as slices is returned as its own folder path, and an empty string means
        /// none.
        /// </summary>
        internal static string CheckComponents(string path)
        {
            var subDirs = Directory.GetDirectories(path);
            // subdirs in parm are component folders => check properties xml first
            foreach (var subDir in subDirs)
            {
                // must be a component
                var name = Path.GetFileName(subDir);
                if (name != null && (name.StartsWith("Cn_", StringComparison.InvariantCultureIgnoreCase) || name.StartsWith("Component_", StringComparison.InvariantCultureIgnoreCase)))
                {
                    var propertiesXml = Path.Combine(subDir, "Properties.xml");
                    // is representative tiff
                    if (CheckPropertiesXml(propertiesXml, PROPERTY_TYPE_ID, GUID_COMPONENT_SLICES))
                    {
                        return Path.GetDirectoryName(propertiesXml);
                    }
                }

            }
            return string.Empty;
        }

        /// <summary>
        /// False when the file is missing, when no PROPERTY has that name, or when its value
        /// differs in any character; only the first PROPERTY with the name is compared. DTDs are
        /// ignored and no external resolver is used. Malformed XML throws from the XPathDocument
        /// constructor, which sits outside the try.
        /// </summary>
        internal static bool CheckPropertiesXml(string path, string propName, string propValue)
        {
            if (File.Exists(path))
            {
                using (Stream stream = File.OpenRead(path))
                using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                {
                    var document = new XPathDocument(reader);
                    var navigator = document.CreateNavigator();
                    try
                    {
                        var node = navigator.SelectSingleNode(string.Format("/PROPERTY_INFORMATION/PROPERTIES/PROPERTY[@name='{0}']", propName));
                        if (node != null)
                        {
                            // A missing value attribute reads as an empty string, so it matches
                            // only an empty propValue.
                            var value = node.GetAttribute("value", string.Empty);
                            if (value == propValue)
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
