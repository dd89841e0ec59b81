/*
 * Finds, in a composite XML document, the elements that describe a volume, a mesh and a texture
 * sequence, each marked by a type-id GUID. The constructor runs one lookup per part. The
 * properties expose the found elements, which are null when a part is missing, and the Guid
 * methods read each element's id attribute. A lookup scans every PROPERTY element named NGTypeID,
 * ignoring case, whose value matches the GUID once both sides are lowercased and stripped of
 * braces and hyphens, and collects the parents of those elements.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Collections.Generic;


namespace Evvovik.MediaStorage
{
    /// <summary>
    /// Helper class to gather all parts of the combi facescan. The name and other properties to identify blobs are here
    /// </summary>
    public class CombiFaceScanBlobs
    {
        /// <summary>
        /// These GUIDs are compared only after normalization, so braces, hyphens or letter case in
        /// the document do not affect matching.
        /// </summary>
        private const string GUID_Volume = "C45CDEF0-48FE-4516-89A7-000000000002";
        private const string GUID_FaceScan = "171FDCA0-391D-47C6-9DC8-4A3023842C5F";


        private const string GUID_TextureSequence = "A98D6A65-4383-4A7B-9748-AADA1794C089";
        private const string GUID_Mesh = "A506ED7C-2A79-4EC6-9D63-39C2736A3D2D";



        public CombiFaceScanBlobs(XDocument compositeXML)
        {
            MeshNode = GetNodeWithIdByGuid(compositeXML, GUID_Mesh);
            TextureNode = GetNodeWithIdByGuid(compositeXML, GUID_TextureSequence);
            // Only the volume lookup passes a name filter, used to choose among several volume
            // elements that share the same type id.
            VolumeNode = GetNodeWithIdByGuid(compositeXML, GUID_Volume, "Volume_000");
        }

        public XElement MeshNode { get; private set; }

        public XElement VolumeNode { get; private set; }

        public XElement TextureNode { get; private set; }

        public bool HasVolume { get { return VolumeNode != null; } }

        /// <summary>
        /// A face scan needs both parts; a mesh without a texture, or a texture without a mesh,
        /// counts as no face scan.
        /// </summary>
        public bool HasFaceScan { get { return TextureNode != null && MeshNode != null; } }

        /// <summary>
        /// VolumeNode is null when HasVolume is false, and this call then throws; the same applies
        /// to TextureGuid and MeshGuid and their nodes.
        /// </summary>
        public string VolumeGuid()
        {
            return (string)VolumeNode.Attribute("id");
        }

        public string TextureGuid()
        {
            return (string)TextureNode.Attribute("id");
        }

        public string MeshGuid()
        {
            return (string)MeshNode.Attribute("id");
        }

        /// <summary>
        /// Zero matches return null. One match returns that element. Several matches with a filter
        /// must narrow to exactly one: two or more left over throws InvalidDataException, and none
        /// left makes Single throw. Several matches without a filter also make Single throw.
        /// </summary>
        private static XElement GetNodeWithIdByGuid(XDocument compositeXML, string guid, string nameFilter = null)
        {
            var foundNodes = FindCompositeByGuid(compositeXML, "NGTypeID", guid);
            if (foundNodes.Count == 0)
            {
                return null;
            }

            XElement ret;
            if (foundNodes.Count > 1 && nameFilter != null)
            {
                var filtered = foundNodes.Where(it => HasName(it, nameFilter))
                    .ToArray();
                if (filtered.Length > 1)
                {
                    throw new InvalidDataException(string.Format("Ambiguous NGTypeID {0}, name filter was: {1}",
                        guid, nameFilter));
                }
                ret = filtered.Single();
            }
            else
            {
                ret = foundNodes.Single();
            }

            // Every element that is returned must carry a non-blank id, because the Guid methods
            // read it directly.
            if (string.IsNullOrWhiteSpace((string)ret.Attribute("id")))
            {
                throw new InvalidDataException("Missing id attribute in composite");
            }

            return ret;
        }

        private static bool HasName(XElement element, string nameFilter)
        {
            var value = element.Attribute("name");
            // The name comparison is exact and case-sensitive, unlike the GUID and tag matching.
            return value != null && (string)value == nameFilter;
        }

        private static List<XElement> FindCompositeByGuid(XDocument xmlDocument, string tag, string guid)
        {
            var ret = new List<XElement>();
            tag = tag.ToLower();
            // For example, "{A506ED7C-2A79-4EC6-9D63-39C2736A3D2D}" becomes
            // "a506ed7c2a794ec69d6339c2736a3d2d", which is the same form the property values are
            // reduced to below.
            guid = Regex.Replace(guid.ToLower(), "[{}-]", string.Empty, RegexOptions.None);
            foreach (var element in xmlDocument.Descendants("PROPERTY"))
            {
                var value = element.Attribute("value");
                var name = element.Attribute("name");
                if (name != null && value != null)
                {
                    var valueName = name.Value.ToLower();

                    var valueString = Regex.Replace(value.Value.ToLower(), "[{}-]",
                        string.Empty, RegexOptions.None);

                    // A PROPERTY element at the document root has no parent element and is
                    // skipped.
                    if (valueName == tag && valueString == guid && element.Parent != null)
                    {
                        ret.Add(element.Parent);
                    }
                }
            }
            return ret;
        }
    }
}
