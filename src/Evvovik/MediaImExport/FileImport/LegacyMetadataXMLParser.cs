/*
 * Converts legacy metadata XML into three kinds of metadata objects: scans, volumes and raster
 * images. The scan and volume entry points parse a string, select COMPOSITE elements by their name
 * attribute and hand each one to ParseComposite. ParseComposite recurses through nested composites
 * and fills their components, properties and blobs. BLOB elements only refer to binary content by
 * Guid; the bytes come from the list passed to the entry point, which is kept in _blobs so
 * ParseBlobs can look them up. Each entry point returns null when it finds nothing to keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using System.IO;

namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// Class LegacyMetadataXMLParser. Handles .dsw metadata xml structure including its clobs and blobs 
    /// </summary>
    class LegacyMetadataXMLParser
    {

        //all base64 encoded xg-proprietary properties
        static string[] xmlProperties =
        {
            "NGDataDescription",
            "FindingsData",
            "ImplantPlanData",
            "CadCamContent",
            "CadCamProjectContent"
        };

        //property value -> xml parser tokens (xml tokens are incompatible with lxml parser)
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>
        {
            {"\r\n", "||r|n||"},
            {"\n", "||n||"},
            {"'", "&#x27;"}
        };

        /// <summary>
        /// Blob payloads of the latest scan or volume call, matched by Guid in ParseBlobs; each
        /// such call replaces the list, so an instance holds only the blobs of its last call.
        /// </summary>
        IList<Tuple<byte[], Guid>> _blobs;
        
        /// <summary>
        /// Legacies the scan XDocument parser.
        /// </summary>
        /// <param name="xmlElementCompositeString">The legacy scan in-memory XDocument.</param>
        /// <param name="blobs"></param>
        /// <returns>LegacyMetadataScan.</returns>
        public LegacyMetadataScan ParseXMLToMetadataScan(string xmlElementCompositeString, IList<Tuple<byte[], Guid>> blobs)
        {
            var vXml = xmlElementCompositeString.SaveParse();
            // A document without a root element yields null instead of an empty scan.
            if (vXml.Root == null) return null;

            // Composites are first looked for directly under the root; if there are none, the
            // COMPOSITES wrapper one level down is tried, so both layouts are read.
            var vCompositeEls = vXml.Root.Elements("COMPOSITE").ToList();
            if (!vCompositeEls.Any())
            {
                //2021-05-10 added to support native DOK0 parsing
                vCompositeEls = vXml.Root.Elements("COMPOSITES").Elements("COMPOSITE").ToList();
            }

            // Must be assigned before ParseComposite runs, because ParseBlobs reads it while
            // walking the components.
            _blobs = blobs;

            var scanComposites = new List<LegacyMetadataComposite>();

            foreach (var compositeElement in vCompositeEls)
            {
                var vName = compositeElement.Attribute("name");
                
                // Composites without a name are left out, and so are Volume_000 and S4MedicalData;
                // Volume_000 is the composite ParseXMLToMetadataVolume reads.
                if (vName != null && (!vName.Value.Equals("Volume_000") && !vName.Value.Equals("S4MedicalData")))
                {
                    var scanComposite = new LegacyMetadataComposite()
                    {
                        Name = vName.Value
                    };
                    scanComposites.Add(scanComposite);
                    ParseComposite(compositeElement, scanComposite);
                }
            }

            // A scan with no accepted composites is reported as null rather than as an empty scan.
            if (!scanComposites.Any()) return null;

            var vScan = new LegacyMetadataScan();
            vScan.Cs.AddRange(scanComposites);

            return vScan;
        }

        /// <summary>
        /// Legacies the volume document parser.
        /// </summary>
        /// <param name="xmlElementCompositeString">The legacy document in-memory.</param>
        /// <param name="blobs"></param>
        /// <returns>LegacyMetadataVolume.</returns>
        public LegacyMetadataVolume ParseXMLToMetadataVolume(string xmlElementCompositeString, IList<Tuple<byte[], Guid>> blobs)
        {
            var vMeta = new LegacyMetadataVolume();

            var vXml = xmlElementCompositeString.SaveParse();
            if (vXml.Root == null) return null;

            _blobs = blobs;

            foreach (var element in vXml.Root.Elements("COMPOSITE"))
            {
                // Like the scan parser, a COMPOSITE without a name is skipped.
                var vName = (string)element.Attribute("name");

                // Only the Volume_000 composite is used; from it, the nested composites and the
                // COMPONENT named Volume are collected, and everything else under the root is
                // ignored.
                if (!vName.IsNullOrEmpty() && (vName.Equals("Volume_000")))
                {
                    // Only direct COMPOSITES/COMPOSITE children become top-level volume
                    // composites; deeper levels come from the ParseComposite recursion.
                    foreach (var compositeElement in element.XPathSelectElements("COMPOSITES/COMPOSITE"))
                    {
                        vName = (string)compositeElement.Attribute("name");
                        if (!vName.IsNullOrEmpty())
                        {
                            var volumeComposite = new LegacyMetadataComposite
                            {
                                Name = vName
                            };
                            vMeta.Cs.Add(volumeComposite);
                            ParseComposite(compositeElement, volumeComposite);
                        }
                    }

                    // Properties of the COMPONENT named Volume go into CnProps, not into a
                    // component object, and its blobs are not read.
                    foreach (var element1 in element.XPathSelectElements("COMPONENTS/COMPONENT"))
                    {
                        vName = (string)element1.Attribute("name");
                        if (vName.IsNullOrEmpty() || (!vName.Equals("Volume")))
                            continue;

                        var vcPropertiesElement = element1.XPathSelectElements("PROPERTY");
                        if (vcPropertiesElement.IsNotNullOrEmpty())
                        {
                            ParseProperties(vcPropertiesElement, vMeta.CnProps);
                        }
                    }
                }
            }

            // Null when no composites or properties were collected, e.g. for a document without a
            // Volume_000 composite.
            return vMeta.Cs.Any() || vMeta.CnProps.Any() || vMeta.Props.Any()
                ? vMeta
                : null;
        }

        /// <summary>
        /// Parses the XML to metadata image.
        /// </summary>
        /// <param name="xmlElementImageString">The XML element image string.</param>
        /// <returns>LegacyMetadataRasterImage.</returns>
        public LegacyMetadataRasterImage ParseXMLToMetadataImage(XElement xmlElementImageString)
        {
            var vProperties = new List<LegacyMetadataProperty>();

            // Reads the PROPERTY children of the given element directly and skips any that lack
            // either attribute; unlike ParseProperties, values pass through DecodeXgLineBreaks and
            // not through UnmaskXml.
            foreach (var element in xmlElementImageString.Elements("PROPERTY"))
            {
                string key = (string)element.Attribute("name");
                string value = (string)element.Attribute("value");

                if (key != null && value != null)
                {
                    vProperties.Add(new LegacyMetadataProperty(key, value.DecodeXgLineBreaks()));
                }
            }

            if (!vProperties.Any())
                return null;

            var vMeta = new LegacyMetadataRasterImage();
            vMeta.Properties.AddRange(vProperties);

            return vMeta;
        }

        /// <summary>
        /// Parses the composite.
        /// </summary>
        /// <param name="composite">The composite.</param>
        /// <param name="legacyMetadataCompositeParent">The legacy metadata composite parent.</param>
        void ParseComposite(XElement composite, LegacyMetadataComposite legacyMetadataCompositeParent)
        {
            // Each nested composite is attached to its parent first and then filled recursively,
            // so the tree mirrors the XML nesting; a child without a name keeps its default Name.
            foreach (var element in composite.XPathSelectElements("COMPOSITES/COMPOSITE"))
            {

                var compositeMeta = new LegacyMetadataComposite();

                var vAttribute = element.Attribute("name");

                if (vAttribute != null)
                {
                    compositeMeta.Name = vAttribute.Value;
                }

                legacyMetadataCompositeParent.Cs.Add(compositeMeta);

                ParseComposite(element, compositeMeta);
            }
            // XPathSelectElement returns only the first COMPONENTS element, so components under
            // any further COMPONENTS siblings are not read.
            var components = composite.XPathSelectElement("COMPONENTS");
            if (components != null)
            {
                ParseComponents(components, legacyMetadataCompositeParent.Cn, null);
            }
           
            // PROPERTY elements directly on the composite go into its own Props, separate from the
            // properties of its components.
            var xPathSelectElements = composite.XPathSelectElements("PROPERTY");
            if (xPathSelectElements.IsNotNullOrEmpty())
            {
                ParseProperties(xPathSelectElements, legacyMetadataCompositeParent.Props);
            }
        }

        /// <summary>
        /// Parses the components.
        /// </summary>
        /// <param name="components">The components.</param>
        /// <param name="legacyMetadataComponents"></param>
        /// <param name="filter">The filter.</param>
        void ParseComponents(XElement components, List<LegacyMetadataComponent> legacyMetadataComponents, string filter)
        {
            // With a null filter, as ParseComposite passes it, every COMPONENT is added, even one
            // without a name, properties or blobs.
            foreach (var element in components.XPathSelectElements("COMPONENT"))
            {
                var mComp = new LegacyMetadataComponent();

                var attrName = element.Attribute("name");
                if (attrName != null)
                {
                    if (filter != null)
                        if (!attrName.Equals(filter))
                            continue;

                    mComp.Name = attrName.Value;
                }

                var properties = element.XPathSelectElements("PROPERTY");
                if (properties.IsNotNullOrEmpty())
                {
                    ParseProperties(properties, mComp.Props);
                }

                // The .// path collects BLOB elements at any depth below the component, not only
                // its direct children.
                var xPathSelectElements = element.XPathSelectElements(".//BLOB");
                if (xPathSelectElements.IsNotNullOrEmpty())
                {
                    ParseBlobs(xPathSelectElements, mComp.Blobs);
                }

                legacyMetadataComponents.Add(mComp);
            }
        }

        /// <summary>
        /// Parses the properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <param name="legacyMetadataProperties">The legacy metadata properties.</param>
        static void ParseProperties(IEnumerable<XElement> properties, List<LegacyMetadataProperty> legacyMetadataProperties)
        {
            foreach (var propertyElement in properties)
            {
                XAttribute key = propertyElement.Attribute("name"),
                    value = propertyElement.Attribute("value");

                // A property without a name or value attribute is dropped without notice.
                if (key != null && value != null)
                {
                    var legacyMetadataProperty = new LegacyMetadataProperty(key.Value, value.Value);
                    AdjustXML(ref legacyMetadataProperty);
                    legacyMetadataProperties.Add(legacyMetadataProperty);
                }
            }
        }
        
        static void AdjustXML(ref LegacyMetadataProperty metadataProperty)
        {
            // Only values whose key exactly matches an entry of xmlProperties, including case, are
            // unmasked; all other values stay as read.
            if (!xmlProperties.Contains(metadataProperty.Key))
                return;
            metadataProperty.Value = UnmaskXml(metadataProperty.Value);
        }

        /// <summary>
        /// Un masks the XML.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>System.String.</returns>
        static string UnmaskXml(string input)
        {
            // Replaces each masked form with the original text, one token after another; e.g. the
            // text a||r|n||b becomes a, CR LF, b, and &#x27; becomes an apostrophe.
            return tokens.Aggregate(input, (current, token) => current.Replace(token.Value, token.Key));
        }

        /// <summary>
        /// Parses the BLOBS.
        /// </summary>
        /// <param name="blobs">The blob elements.</param>
        /// <param name="legacyMetadataBlobs"></param>
        void ParseBlobs(IEnumerable<XElement> blobs, List<LegacyMetadataBLOB> legacyMetadataBlobs)
        {

            // Without a blob list nothing is added, even when BLOB elements are present.
            if (_blobs.IsNullOrEmpty())
                return;

            foreach (var element in blobs)
            {
                // A matched BLOB without a Name attribute is still added, with an empty name.
                var name = string.Empty;

                var attrName = element.Attribute("Name");
                if (attrName != null)
                    name = attrName.Value;

                var attrGuid = element.Attribute("Guid");
                if (attrGuid != null)
                {
                    // The Guid constructor throws on attribute text that is not a Guid; otherwise
                    // the first list entry with an equal Guid is used, and BLOBs with no match or
                    // with null bytes are skipped.
                    var blobTuple = _blobs.FirstOrDefault(tuple => tuple.Item2.Equals(new Guid(attrGuid.Value)));
                    if (blobTuple != null)
                    {
                        var vBytes = blobTuple.Item1;
                        if (vBytes != null)
                        {
                            // The MemoryStream wraps the list's byte array without copying it, so
                            // the stream and the blob list share those bytes.
                            var vNewMeta = new LegacyMetadataBLOB
                            {
                                RawBlob = new MemoryStream(vBytes),
                                Name = name
                            };
                            legacyMetadataBlobs.Add(vNewMeta);
                        }
                    }
                }
            }
        }
    }
}
