/*
 * Builds and queries the XML description of an imported study and maps its GUID-style ids to the
 * dotted UIDs used as series keys in a SeriesPathsHolder. CreateBlobList picks target elements
 * with the FindAll* helpers. It turns each element id into a UID through GUIDtoUID and reads every
 * DICOM file of the matching series with DicomReader. It then appends a BLOBs child that names
 * each extracted byte array by a fresh Guid. IsMainVolume keeps the main volume out of this
 * extraction, and TryGetVolumeID and GetPath resolve single series against the same path holder.
 */
namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using Directory;
    using VelnoLin.Tools;
    using VelnoLin.Tools.MediaFileIO;
    using Evvovik.MediaStorage;
    using SeriesPathsHolder = Evvovik.MediaImExport.FileImport.Directory.SeriesPathsHolder;

    public static class DicomDirTools
    {
        /// <summary>
        /// <para>Create a tuple with a string containing the updated dentalXML file and a list of all extracted blobs</para>
        /// </summary>
        /// <returns>Item1: the updated dentalXML file. Item2: A list of all extracted blobs (archive items with name, guid and filenumber).</returns>
        public static Tuple<string, List<Tuple<byte[], Guid>>> CreateBlobList(XDocument inputXml, SeriesPathsHolder seriesPathsHolder, string compositeName, string componentName)
        {
            // The copy is what gets BLOBs children added, so the caller's document stays unchanged
            // and only the returned string carries the additions.
            var doc = new XDocument(inputXml); // make a copy
            // Composites come first and matching components follow, so the BLOBs children are
            // added in that order.
            var elements = FindAllComposites(doc, compositeName);
            if (!String.IsNullOrEmpty(componentName))
            {
                // With a null or empty component name only composites are processed.
                elements.AddRange(FindAllComponents(doc, componentName));
            }

            return CreateBlobList(doc, seriesPathsHolder, elements);
        }

        public static Tuple<string, List<Tuple<byte[], Guid>>> CreateBlobList(XDocument inputXml, SeriesPathsHolder seriesPathsHolder, List<XElement> elements)
        {
            // Each entry pairs a file's bytes with the Guid written into its BLOB element, which
            // is how the caller matches data to XML.
            var blobs = new List<Tuple<byte[], Guid>>();
            foreach (var element in elements)
            {
                // Add BLOBs child
                var blobsElement = new XElement("BLOBs");

                // The file id
                var uid = GetXElementAttribute(element, "id");
                // An element without an id attribute gets an empty string here, so no files are
                // read for it and it receives no BLOBs child.
                if (uid.IsNotNullOrEmpty())
                {
                    var componentName = String.Empty;

                    if (element.Attribute("name") != null)
                    {
                        componentName = element.Attribute("name").Value;
                    }

                    // Passing the element's name matters: for "CorrectedImages" the UID gets
                    // ".200" appended, which selects that component's own series.
                    var seriesPaths = seriesPathsHolder.GetAllPathsBySeries(GUIDtoUID(uid, componentName));
                    // The main volume is never split into BLOBs, even when series files exist for
                    // it.
                    if (seriesPaths.Count > 0 && !IsMainVolume(inputXml, uid))
                    {
                        foreach (var path in seriesPaths)
                        {
                            using (var dcmReader = new DicomReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
                            {
                                string privateObjectModelPlace = dcmReader.PrivObjectModelPlace();
                                if (privateObjectModelPlace != null)
                                {
                                    // Only the last non-empty segment becomes the BLOB name, so
                                    // "a/b/c" yields "c"; a value made only of slashes gives no
                                    // segments and the file is skipped.
                                    var name = privateObjectModelPlace.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (name.Any())
                                    {
                                        // A new Guid per file, so the same file read for two
                                        // elements still yields two separate blobs.
                                        var archiveItemGuid = Guid.NewGuid(); // All items are unique
                                        byte[] buffer = null;

                                        // Private raw data is preferred; the reader's general raw
                                        // bytes are the fallback, and a file with neither adds
                                        // nothing.
                                        if (dcmReader.PrivRawDataArray() != null)
                                        {
                                            buffer = dcmReader.PrivRawDataArray();
                                        }
                                        else
                                        {
                                            buffer = dcmReader.ByteRawData();
                                        }

                                        if (buffer != null)
                                        {
                                            blobs.Add(new Tuple<byte[], Guid>(buffer, archiveItemGuid));

                                            // Add BLOB element
                                            var dx = new XElement("BLOB");
                                            dx.SetAttributeValue("Guid", archiveItemGuid.ToString());
                                            dx.SetAttributeValue("Name", name.Last());
                                            blobsElement.Add(dx);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // only add BLOBs element if it has child elements
                if (blobsElement.Elements().Any())
                {
                    element.Add(blobsElement);
                }
            }
            // The string is the serialized document passed in, including every BLOBs child added
            // above.
            return new Tuple<string, List<Tuple<byte[], Guid>>>(inputXml.ToString(), blobs);
        }

        /// <summary>
        /// Returns an empty string, never null, for a null element or a missing attribute, so
        /// callers need only one emptiness check.
        /// </summary>
        private static string GetXElementAttribute(XElement xElement, string attribute)
        {
            if (xElement != null)
            {
                var myAttribute = xElement.Attribute(attribute);
                if (myAttribute != null)
                {
                    return myAttribute.Value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Matches PROPERTY names case-insensitively and collects their parent, so a parent with
        /// two matching PROPERTY children is listed twice.
        /// </summary>
        public static List<XElement> FindAllComposites(XDocument xmlDocument, string tag)
        {
            var elements = new List<XElement>();
            tag = tag.ToLower();
            var propertyElements = xmlDocument.Descendants("PROPERTY");
            foreach (var propertyElement in propertyElements)
            {
                var nameAttribute = propertyElement.Attribute("name");
                if (nameAttribute != null && nameAttribute.Value.ToLower() == tag)
                {
                    if (propertyElement.Parent != null)
                    {
                        elements.Add(propertyElement.Parent);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Matches COMPONENT elements whose name equals the tag in any letter case; the element
        /// itself is collected, not its parent.
        /// </summary>
        public static List<XElement> FindAllComponents(XDocument xmlDocument, string tag)
        {
            var elements = new List<XElement>();
            tag = tag.ToLower();
            var componentElements = xmlDocument.Descendants("COMPONENT");
            foreach (var componentElement in componentElements)
            {
                var nameAttribute = componentElement.Attribute("name");
                if (nameAttribute != null && nameAttribute.Value.ToLower() == tag)
                {
                    elements.Add(componentElement);
                }
            }
            return elements;
        }

        /// <summary>
        /// Collects every COMPONENT that has a name attribute, whatever its value; only name is
        /// checked, not id.
        /// </summary>
        public static List<XElement> FindAllComponentsWithValidID(XDocument xmlDocument)
        {
            var elements = new List<XElement>();
            var componentElements = xmlDocument.Descendants("COMPONENT");
            foreach (var componentElement in componentElements)
            {
                var nameAttribute = componentElement.Attribute("name");
                if (nameAttribute != null)
                {
                    elements.Add(componentElement);
                }
            }
            return elements;
        }

        /// <summary>
        /// Single throws when the series has no path or more than one, so callers rely on exactly
        /// one file per composite.
        /// </summary>
        internal static string GetPath(SeriesPathsHolder seriesPathsHolder, string compositeGuid)
        {
            var paths = seriesPathsHolder.GetAllPathsBySeries(GUIDtoUID(compositeGuid));
            return paths.Single();
        }

        /// <summary>
        /// Braces and hyphens are removed, the remaining hex is cut into 4-character groups and
        /// each group is written in decimal with dots between, for example "000A00FF" gives
        /// "10.255".
        /// </summary>
        public static string GUIDtoUID(string guid)
        {
            if (!guid.IsNotNullOrEmpty())
            {
                return string.Empty;
            }

            var uid = string.Empty;
            var cleanguid = Regex.Replace(guid, "[{}-]", string.Empty);

            // Integer division drops any trailing characters that do not fill a group of four, and
            // each group fits in an int since its maximum is 65535.
            var pieces = Enumerable.Range(0, cleanguid.Length / 4).Select(i => cleanguid.Substring(i * 4, 4)).ToArray();
            foreach (var piece in pieces)
            {
                int item;
                if (int.TryParse(piece, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out item))
                {
                    uid += item.ToString(CultureInfo.InvariantCulture) + ".";
                }
            }
            // Removes the dot left after the last number.
            uid = uid.Substring(0, uid.Length - 1);
            return uid;
        }

        public static string GUIDtoUID(string guid, string componentName)
        {
            if (!guid.IsNotNullOrEmpty())
            {
                return string.Empty;
            }

            var uid = GUIDtoUID(guid);
            // Only this exact, case-sensitive name gets the suffix; SeriesPathsHolder's
            // containment match still lets the plain UID find such series.
            if (componentName == "CorrectedImages")
            {
                uid += ".200";
            }

            return uid;
        }

        /// <summary>
        /// <para>Check wether the given component is the main volume</para>
        /// </summary>
        /// <param name="xmlDocument">The XML.</param>
        /// <param name="componentGUID">The ID of the component.</param>
        /// <returns><c>true</c> if component is the main volume; otherwise <c>false</c>.</returns>
        internal static bool IsMainVolume(XDocument xmlDocument, string componentGUID)
        {
            // Only the first COMPONENT with this id is examined; later duplicates are ignored.
            XElement componentElementCandidate = null;
            var componentElements = xmlDocument.Descendants("COMPONENT");
            foreach (var componentElement in componentElements)
            {
                var componentIDAttribute = componentElement.Attribute("id");
                if (componentIDAttribute != null && (componentIDAttribute.Value.CompareTo(componentGUID) == 0))
                {
                    componentElementCandidate = componentElement;
                    break;
                }
            }

            if (componentElementCandidate == null)
            {
                return false;
            }

            // The component's parent is taken as the composite and that composite's parent as the
            // volume whose name decides the result.
            var compositeElement = componentElementCandidate.Parent;
            if (compositeElement == null)
            {
                return false;
            }

            var volumeElement = compositeElement.Parent;
            if (volumeElement == null)
            {
                return false;
            }

            // Main volume means a component named "volume" (any case) whose grandparent is named
            // exactly "Volume_000". A missing name attribute on either element means no main volume.
            if (((string)volumeElement.Attribute("name"))?.CompareTo("Volume_000") == 0 && ((string)componentElementCandidate.Attribute("name"))?.ToLower().CompareTo("volume") == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Candidates are the volume ids referenced by the DICOM file, followed by the combi
        /// object's volume GUID converted to a UID when it has a volume. The first candidate with
        /// at least one stored path wins, and null is returned when none has any.
        /// </summary>
        public static string TryGetVolumeID(DicomReader dicomReader, SeriesPathsHolder seriesPathsHolder, CombiFaceScanBlobs combi)
        {
            var referencedCandidates = combi.HasVolume ?
                                           new[] { GUIDtoUID(combi.VolumeGuid()) } :
                                           new string[0];

            return dicomReader
                   .GetReferencedVolumeIDs()
                   .Concat(referencedCandidates)
                   .FirstOrDefault(it => seriesPathsHolder.GetAllPathsBySeries(it).Any());
        }
    }
}
