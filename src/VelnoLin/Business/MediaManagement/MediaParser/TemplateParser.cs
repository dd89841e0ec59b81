/*
 * Reads a template XML file, validates it against any inline or referenced schema, and turns its
 * element tree into Templates objects. The public Parse(string) loads the document and passes it
 * to the private Parse(XmlDocument), which walks the root's children and sends each recognised
 * element name to a GetXFromNode method. Those methods recurse down through data sources,
 * constraints, data views, layouts and projections, each building a new object and returning it to
 * its caller. Element names are matched exactly and case-sensitively, and unknown children are
 * skipped. The only shared state is the logger. Any exception anywhere in that recursion stops the
 * whole parse, is logged, and makes the public Parse return null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Schema;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    /// <summary>
    /// Each Parse call builds a new object tree and keeps nothing between calls, so one instance
    /// can parse several files in turn.
    /// </summary>
    public class TemplateParser : ITemplateParser
    {
        /// <summary>
        /// Set in the constructor. Used by every method that reports validation problems,
        /// unsupported sort directions or caught exceptions.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// The logger is requested for GetType(), the runtime type, so a derived parser logs under
        /// its own type name.
        /// </summary>
        public TemplateParser(ILoggerService loggerService)
        {
            if (_logger == null)
            {
                _logger = loggerService.GetLogger(GetType());
            }
        }

        /// <summary>
        /// Returns null instead of throwing when anything fails. A missing file, malformed XML, or
        /// a bad number, enum or boolean value deep in the tree all end in the catch below. Schema
        /// validation errors go only to ValidationCallBack and do not stop loading, so a document
        /// that breaks its schema can still parse successfully.
        /// </summary>
        public ITemplates Parse(string path)
        {
            try
            {
                var readerSettings = new XmlReaderSettings();
                // Validation is on, but a schema is found only if the document declares one inline
                // or points to one with xsi:schemaLocation, as enabled by the next two flags.
                readerSettings.ValidationType = ValidationType.Schema;
                readerSettings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
                readerSettings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
                // Without this flag, warnings such as the one for a missing schema would not reach
                // the callback.
                readerSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;

                // Because a handler is attached, XmlReader reports validation errors through it
                // instead of throwing XmlSchemaValidationException.
                readerSettings.ValidationEventHandler += ValidationCallBack;

                var reader = XmlReader.Create(path, readerSettings);

                var document = new XmlDocument();

                // Load pulls the whole file through the validating reader, so every validation
                // callback has fired before tree parsing starts.
                document.Load(reader);

                return Parse(document);
            }
            catch (Exception e)
            {
                // Logs the exception message and the exception; the file path is not part of the
                // entry.
                _logger.Error(e.Message, e);
            }
            return null;
        }

        /// <summary>
        /// Every warning is logged with the same fixed text about a missing schema, whatever its
        /// actual cause, followed by the reader's own message. Anything else is logged as a
        /// validation error. Neither branch throws, so loading continues.
        /// </summary>
        private void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Warning)
            {
                // The reader's message is appended directly after the fixed sentence, with no
                // separator.
                _logger.Warn("Warning: Matching schema not found.  No validation occurred." +
                              args.Message);
            }
            else
            {
                _logger.Error("Validation error: " + args.Message);
            }
        }

        /// <summary>
        /// Collects MediaWorkspaceTemplate and ZoneTemplate children of the root into two lists
        /// kept in document order. Other children, including comments and whitespace nodes, are
        /// ignored. If the document has no root element, the lists and timestamp are never
        /// assigned, so the result has null lists and CreateTimeStamp at DateTime.MinValue.
        /// </summary>
        private Templates Parse(XmlDocument doc)
        {
            var templates = new Templates();
            var root = doc.DocumentElement;
            if (root != null)
            {
                IList<IMediaWorkspaceTemplate> lightdeskTemplates = new List<IMediaWorkspaceTemplate>();
                IList<IZoneTemplate> zoneTemplates = new List<IZoneTemplate>();
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name.Equals("MediaWorkspaceTemplate"))
                    {
                        var lightdeskTemplate = GetLightdeskFromNode(node);
                        lightdeskTemplates.Add(lightdeskTemplate);
                    }
                    // This check is independent of the one above, but a node has only one name, so
                    // at most one branch runs.
                    if (node.Name.Equals("ZoneTemplate"))
                    {
                        var zoneTemplate = GetZoneTemplateFromNode(node);
                        zoneTemplates.Add(zoneTemplate);
                    }
                }
                // Both lists are assigned even when empty, so after parsing a document with a
                // root, neither property is null.
                templates.MediaWorkspaceTemplates = lightdeskTemplates;
                templates.ZoneTemplates = zoneTemplates;
                // The timestamp is parsed with the invariant culture, so the machine's locale
                // cannot change how day and month are read. When the attribute is absent,
                // CreateTimeStamp keeps DateTime.MinValue. An unparseable value throws
                // FormatException, which the public Parse turns into a null result.
                var attr = (XmlAttribute)root.Attributes.GetNamedItem("createTimeStamp");
                if (attr != null)
                {
                    templates.CreateTimeStamp = DateTime.Parse(attr.Value, CultureInfo.InvariantCulture);
                }
            }
            return templates;
        }

        /// <summary>
        /// Only the name attribute is read; any child elements of a ZoneTemplate are ignored.
        /// Without the attribute, Name keeps its default.
        /// </summary>
        private ZoneTemplate GetZoneTemplateFromNode(XmlNode node)
        {
            var zoneTemplate = new ZoneTemplate();
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("name");
                if (attribute != null)
                {
                    zoneTemplate.Name = attribute.Value;
                }
            }
            return zoneTemplate;
        }

        /// <summary>
        /// DataSource and Zone children pile up in document order, but DataOrder is a single slot.
        /// If several DataOrder elements appear, the last one wins, and if none appear DataOrder is
        /// left unset. Attributes name and version are copied as raw strings.
        /// </summary>
        private MediaWorkspaceTemplate GetLightdeskFromNode(XmlNode node)
        {
            var template = new MediaWorkspaceTemplate();
            IList<IDataSource> dataSources = new List<IDataSource>();
            IList<IZone> Zones = new List<IZone>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("DataSource"))
                {
                    var dataSource = GetDataSourceFromNode(childNode);
                    dataSources.Add(dataSource);
                }
                if (childNode.Name.Equals("Zone"))
                {
                    var zone = GetZoneFromNode(childNode);
                    Zones.Add(zone);

                }
                if (childNode.Name.Equals("DataOrder"))
                {
                    var dataOrder = GetDataOrderFromNode(childNode);
                    template.DataOrder = dataOrder;
                }
            }
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("name");

                if (attribute != null)
                {
                    template.Name = attribute.Value;
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("version");

                if (attribute != null)
                {
                    template.Version = attribute.Value;
                }
            }
            // Both lists are always assigned, empty when no matching children exist.
            template.DataSource = dataSources;
            template.Zones = Zones;
            return template;
        }
        /// <summary>
        /// Child DataSource elements are parsed with the same GetDataSourceFromNode used for
        /// workspace-level sources. Geometry attributes are invariant-culture doubles: "12.5" gives
        /// 12.5 on any machine locale, whereas "12,5" is read as 125 because the comma is the
        /// invariant group separator. A missing attribute leaves its property at the default.
        /// </summary>
        private Zone GetZoneFromNode(XmlNode node)
        {
            var zone = new Zone();
            IList<IDataSource> dataSources = new List<IDataSource>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("DataSource"))
                {
                    var dataSource = GetDataSourceFromNode(childNode);
                    dataSources.Add(dataSource);
                }
            }
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("x");

                if (attribute != null)
                {
                    zone.X = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("y");

                if (attribute != null)
                {
                    zone.Y = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("width");

                if (attribute != null)
                {
                    zone.Width = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("height");

                if (attribute != null)
                {
                    zone.Height = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("title");

                if (attribute != null)
                {
                    zone.Title = attribute.Value;
                }
            }
            zone.DataSources = dataSources;
            return zone;
        }

        /// <summary>
        /// Only the first TimeOrder child is used; the break skips any later ones. With none,
        /// TimeOrder stays unset.
        /// </summary>
        private DataOrder GetDataOrderFromNode(XmlNode node)
        {
            var dataOrder = new DataOrder();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("TimeOrder"))
                {
                    var timeOrder = GetTimeOrderFromNode(childNode);
                    dataOrder.TimeOrder = timeOrder;
                    break;
                }
            }
            return dataOrder;
        }

        /// <summary>
        /// Direction must be exactly "ascending" or "descending" in lowercase. Any other value,
        /// such as "Ascending", is logged as an error but not thrown. In that case, and when the
        /// attribute is missing, Direction stays at its default, ListSortDirection.Ascending.
        /// </summary>
        private TimeOrder GetTimeOrderFromNode(XmlNode node)
        {
            var timeOrder = new TimeOrder();
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("direction");

                if (attribute != null)
                {
                    if (attribute.Value == "ascending")
                    {
                        timeOrder.Direction = ListSortDirection.Ascending;
                    }
                    else if(attribute.Value == "descending")
                    {
                        timeOrder.Direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        _logger.Error("Sorting direction " + attribute.Value + " is not suppoted.");
                    }
                }
            }
            return timeOrder;
        }

        /// <summary>
        /// Constraints children pile up in order, but DataViews is a single slot: a later DataViews
        /// element replaces an earlier one, and with none, DataViews stays unset.
        /// </summary>
        private DataSource GetDataSourceFromNode(XmlNode node)
        {
            var dataSource = new DataSource();
            IList<IConstraints> constraintsList = new List<IConstraints>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("Constraints"))
                {
                    var constraints = GetConstraintsFromNode(childNode);
                    constraintsList.Add(constraints);
                }
                if (childNode.Name.Equals("DataViews"))
                {
                    var dataViews = GetDataViewsFromNode(childNode);
                    dataSource.DataViews = dataViews;
                }
            }
            dataSource.Constraints = constraintsList;
            return dataSource;
        }

        /// <summary>
        /// AnatomicRegions and DataTypes are each a single slot; a repeated element overwrites the
        /// earlier result, and a missing one leaves its property unset.
        /// </summary>
        private Constraints GetConstraintsFromNode(XmlNode node)
        {
            var constraints = new Constraints();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("AnatomicRegions"))
                {
                    var anatomicRegions = GetAnatomicRegionsFromNode(childNode);
                    constraints.AnatomicRegions = anatomicRegions;
                }
                if (childNode.Name.Equals("DataTypes"))
                {
                    var dataTypes = GetDataTypesFromNode(childNode);
                    constraints.DataTypes = dataTypes;
                }
            }
            return constraints;
        }
        /// <summary>
        /// Builds one Mediadescriptor for each Mediadescriptor child, even one with no attributes,
        /// whose properties then keep their defaults.
        /// </summary>
        private DataTypes GetDataTypesFromNode(XmlNode node)
        {
            var dataTypes = new DataTypes();
            IList<IMediadescriptor> mediadescriptorList = new List<IMediadescriptor>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("Mediadescriptor"))
                {
                    var mediadescriptor = new Mediadescriptor();
                    if (childNode.Attributes != null)
                    {
                        var attribute = (XmlAttribute)childNode.Attributes.GetNamedItem("logicalName");

                        if (attribute != null)
                        {
                            mediadescriptor.LogicalName = attribute.Value;
                        }
                        attribute = (XmlAttribute)childNode.Attributes.GetNamedItem("category");

                        if (attribute != null)
                        {
                            // Enum.Parse here is case-sensitive and also accepts a numeric string,
                            // so a number outside the defined members still yields a value. An
                            // unknown name throws ArgumentException, which makes the public Parse
                            // return null for the whole file.
                            mediadescriptor.Category = (MediaCategory)Enum.Parse(typeof(MediaCategory), attribute.Value);
                        }
                        attribute = (XmlAttribute)childNode.Attributes.GetNamedItem("classification");

                        if (attribute != null)
                        {
                            mediadescriptor.Classification = (MediaClassification)Enum.Parse(typeof(MediaClassification), attribute.Value);
                        }
                    }
                    mediadescriptorList.Add(mediadescriptor);
                }
            }
            dataTypes.Mediadescriptors = mediadescriptorList;
            return dataTypes;
        }

        /// <summary>
        /// Builds one AnatomicRegion per matching child, in document order; other children are
        /// skipped.
        /// </summary>
        private AnatomicRegions GetAnatomicRegionsFromNode(XmlNode node)
        {
            var anatomicRegions = new AnatomicRegions();
            IList<IAnatomicRegion> anatomicRegionList = new List<IAnatomicRegion>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("AnatomicRegion"))
                {
                    IAnatomicRegion anatomicRegion = GetAnatomicRegionFromNode(childNode);
                    anatomicRegionList.Add(anatomicRegion);
                }
            }
            anatomicRegions.AnatomicRegionList = anatomicRegionList;
            return anatomicRegions;
        }

        private AnatomicRegion GetAnatomicRegionFromNode(XmlNode node)
        {
            var anatomicRegion = new AnatomicRegion();
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("id");

                if (attribute != null)
                {
                    // Same Enum.Parse rules as for media descriptors: an exact member name or a
                    // number is accepted, and anything else fails the whole file. A missing id
                    // leaves Id at its default.
                    anatomicRegion.Id = (AnatomicRegionName)Enum.Parse(typeof(AnatomicRegionName), attribute.Value);
                }
            }
            return anatomicRegion;
        }

        /// <summary>
        /// SingleItemLayout and WrapPanelLayout children go to separate lists, each in document
        /// order. How the two kinds were interleaved in the XML is not kept.
        /// </summary>
        private DataViews GetDataViewsFromNode(XmlNode node)
        {
            var dataviews = new DataViews();
            IList<ISingleItemLayout> singleItemLayouts = new List<ISingleItemLayout>();
            IList<IWrapPanelLayout> wrapPanelLayouts = new List<IWrapPanelLayout>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("SingleItemLayout"))
                {
                    var singleItem = GetSingleItemLayoutFromNode(childNode);
                    singleItemLayouts.Add(singleItem);
                }
                if (childNode.Name.Equals("WrapPanelLayout"))
                {
                    var wrapPanel = GetWrapPanelLayoutFromNode(childNode);
                    wrapPanelLayouts.Add(wrapPanel);
                }
            }
            dataviews.SingleItemLayouts = singleItemLayouts;
            dataviews.WrapPanelLayouts = wrapPanelLayouts;
            return dataviews;
        }

        /// <summary>
        /// A wrap panel may hold any number of each projection kind, each in its own list. Ordering
        /// is a single slot where the last element wins.
        /// </summary>
        private WrapPanelLayout GetWrapPanelLayoutFromNode(XmlNode node)
        {
            var wrapPanel = new WrapPanelLayout();
            IList<ISliceProjection> sliceProjections = new List<ISliceProjection>();
            IList<IRasterImage> rasterImages = new List<IRasterImage>();
            IList<IPerspectiveProjection> perspectiveProjections = new List<IPerspectiveProjection>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("SliceProjection"))
                {
                    var sliceProjection = GetSliceProjectionFromNode(childNode);
                    sliceProjections.Add(sliceProjection);
                }
                if (childNode.Name.Equals("RasterImage"))
                {
                    var rasterImage = GetRasterImageFromNode(childNode);
                    rasterImages.Add(rasterImage);
                }
                if (childNode.Name.Equals("PerspectiveProjection"))
                {
                    var perspectiveProjection = GetPerspectiveProjectionFromNode(childNode);
                    perspectiveProjections.Add(perspectiveProjection);
                }
                if (childNode.Name.Equals("Ordering"))
                {
                    var ordering = GetOrderingFromNode(childNode);
                    wrapPanel.Ordering = ordering;
                }
            }
            wrapPanel.SliceProjections = sliceProjections;
            wrapPanel.RasterImages = rasterImages;
            wrapPanel.PerspectiveProjections = perspectiveProjections;
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("y");

                if (attribute != null)
                {
                    wrapPanel.Y = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("x");

                if (attribute != null)
                {
                    wrapPanel.X = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("width");

                if (attribute != null)
                {
                    wrapPanel.Width = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("height");

                if (attribute != null)
                {
                    wrapPanel.Height = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("max");

                if (attribute != null)
                {
                    // max is parsed as an Int32, so a fractional value such as "2.5" throws
                    // FormatException and fails the whole file. With no max attribute, Max keeps
                    // its default.
                    wrapPanel.Max = Int32.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
            }
            return wrapPanel;
        }

        /// <summary>
        /// Unlike GetDataOrderFromNode, which keeps only the first TimeOrder, this collects every
        /// TimeOrder child in order. It applies the same lowercase direction rules as
        /// GetTimeOrderFromNode, and Direction defaults to Ascending.
        /// </summary>
        private Ordering GetOrderingFromNode(XmlNode node)
        {
            var ordering = new Ordering();
            IList<ITimeOrder> timeOrders = new List<ITimeOrder>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("TimeOrder"))
                {
                    var timeOrder = new TimeOrder();
                    if (childNode.Attributes != null)
                    {
                        var attribute = (XmlAttribute)childNode.Attributes.GetNamedItem("direction");

                        if (attribute != null)
                        {
                            if (attribute.Value == "ascending")
                            {
                                timeOrder.Direction = ListSortDirection.Ascending;
                            }
                            else if(attribute.Value == "descending")
                            {
                                timeOrder.Direction = ListSortDirection.Descending;
                            }
                            else
                            {
                                _logger.Error("Sorting direction " + attribute.Value + " is not suppoted.");
                            }
                        }
                    }
                    timeOrders.Add(timeOrder);
                }
            }
            ordering.TimeOrders = timeOrders;
            return ordering;
        }

        /// <summary>
        /// Each projection kind has one slot, so a repeated child of the same kind replaces the
        /// earlier one. Children of different kinds can all be set on the same layout. seriesID is
        /// kept as a raw string.
        /// </summary>
        private SingleItemLayout GetSingleItemLayoutFromNode(XmlNode node)
        {
            var sItem = new SingleItemLayout();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name.Equals("SliceProjection"))
                {
                    var sliceProjection = GetSliceProjectionFromNode(childNode);
                    sItem.SliceProjection = sliceProjection;
                }
                if (childNode.Name.Equals("RasterImage"))
                {
                    var rasterImage = GetRasterImageFromNode(childNode);
                    sItem.RasterImage = rasterImage;
                }
                if (childNode.Name.Equals("PerspectiveProjection"))
                {
                    var perspectiveProjection = GetPerspectiveProjectionFromNode(childNode);
                    sItem.PerspectiveProjection = perspectiveProjection;
                }
            }
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("y");

                if (attribute != null)
                {
                    sItem.Y = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("x");

                if (attribute != null)
                {
                    sItem.X = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("width");

                if (attribute != null)
                {
                    sItem.Width = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("height");

                if (attribute != null)
                {
                    sItem.Height = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("seriesID");

                if (attribute != null)
                {
                    sItem.SeriesID = attribute.Value;
                }
            }
            return sItem;
        }

        /// <summary>
        /// Vector and point attributes are comma-separated lists read with the invariant culture.
        /// For example, panning "1.5,-2" becomes Vector(1.5, -2), and vector1 "0,1,0" becomes
        /// Vector3D(0, 1, 0). Extra components are ignored, while too few throw
        /// IndexOutOfRangeException and fail the file.
        /// </summary>
        private SliceProjection GetSliceProjectionFromNode(XmlNode node)
        {
            var slice = new SliceProjection();
            // Zero vectors and the origin are used when vector2, vector1 or position is absent.
            var vector2 = new Vector3D();
            var vector1 = new Vector3D();
            var position = new Point3D();
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("zoom");

                if (attribute != null)
                {
                    slice.Zoom = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("title");

                if (attribute != null)
                {
                    slice.Title = attribute.Value;
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("panning");

                if (attribute != null)
                {
                    string value = attribute.Value;
                    // Splitting on the comma first means the comma can no longer act as a group
                    // separator inside a component.
                    string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                    slice.Panning = new Vector(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture));
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("vector2");

                if (attribute != null)
                {
                    string value = attribute.Value;
                    string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                    vector2 = new Vector3D(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture), Double.Parse(components[2], CultureInfo.InvariantCulture));
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("vector1");

                if (attribute != null)
                {
                    string value = attribute.Value;
                    string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                    vector1 = new Vector3D(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture), Double.Parse(components[2], CultureInfo.InvariantCulture));
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("position");

                if (attribute != null)
                {
                    string value = attribute.Value;
                    string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                    position = new Point3D(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture), Double.Parse(components[2], CultureInfo.InvariantCulture));
                }
                // vector1 feeds U and vector2 feeds V. The rectangle is assigned whenever the node
                // has an attribute collection, even if none of the three attributes is present,
                // which gives an all-zero rectangle.
                slice.Rectangle = new OrientedRectangle { P = position, U = vector1, V = vector2 };
            }
            return slice;
        }

        /// <summary>
        /// Reads the same zoom, title and panning as a slice projection, plus three camera vectors
        /// and a maximized flag. If node.Attributes is null, it returns null instead of an empty
        /// object, and callers store that null in their lists or slots.
        /// </summary>
        private PerspectiveProjection GetPerspectiveProjectionFromNode(XmlNode node)
        {
            var perspective = new PerspectiveProjection();
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("zoom");

                if (attribute != null)
                {
                    perspective.Zoom = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("title");

                if (attribute != null)
                {
                    perspective.Title = attribute.Value;
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("panning");

                if (attribute != null)
                {
                    var value = attribute.Value;
                    string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                    perspective.Panning = new Vector(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture));
                }
                if (node.Attributes != null)
                {
                    attribute = (XmlAttribute)node.Attributes.GetNamedItem("cameraUpDirection");

                    if (attribute != null)
                    {
                        string value = attribute.Value;
                        string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                        perspective.CameraUpDirection = new Vector3D(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture), Double.Parse(components[2], CultureInfo.InvariantCulture));
                    }
                    attribute = (XmlAttribute)node.Attributes.GetNamedItem("cameraPosition");

                    if (attribute != null)
                    {
                        string value = attribute.Value;
                        string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                        // cameraPosition is stored as a Vector3D, whereas a slice's position is
                        // built as a Point3D.
                        perspective.CameraPosition = new Vector3D(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture), Double.Parse(components[2], CultureInfo.InvariantCulture));
                    }
                    attribute = (XmlAttribute)node.Attributes.GetNamedItem("cameraDirection");

                    if (attribute != null)
                    {
                        string value = attribute.Value;
                        string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                        perspective.CameraDirection = new Vector3D(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture), Double.Parse(components[2], CultureInfo.InvariantCulture));
                    }
                    attribute = (XmlAttribute)node.Attributes.GetNamedItem("maximized");

                    if (attribute != null)
                    {
                        // Boolean.Parse accepts "true" or "false" in any letter case, with
                        // surrounding whitespace. A value such as "1" or "yes" throws
                        // FormatException and fails the file.
                        perspective.Maximized = Boolean.Parse(attribute.Value);
                    }
                }
                return perspective;
            }
            return null;
        }

        /// <summary>
        /// Reads title, maximized, zoom and panning with the same parsing rules as the projections.
        /// With no attribute collection, it returns an empty RasterImage rather than null.
        /// </summary>
        private RasterImage GetRasterImageFromNode(XmlNode node)
        {
            var rasterImage = new RasterImage();
            if (node.Attributes != null)
            {
                var attribute = (XmlAttribute)node.Attributes.GetNamedItem("title");

                if (attribute != null)
                {
                    rasterImage.Title = attribute.Value;
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("maximized");

                if (attribute != null)
                {
                    rasterImage.Maximized = Boolean.Parse(attribute.Value);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("zoom");

                if (attribute != null)
                {
                    rasterImage.Zoom = Double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                attribute = (XmlAttribute)node.Attributes.GetNamedItem("panning");

                if (attribute != null)
                {
                    var value = attribute.Value;
                    string[] components = value.Split(new[] { "," }, StringSplitOptions.None);
                    rasterImage.Panning = new Vector(Double.Parse(components[0], CultureInfo.InvariantCulture), Double.Parse(components[1], CultureInfo.InvariantCulture));
                }
            }
            return rasterImage;
        }
    }
}
