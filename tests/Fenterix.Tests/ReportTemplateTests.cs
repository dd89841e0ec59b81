using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Mono.Cecil;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The report templates that ReportTemplateProvider (Evvovik.Presentation.Reporting) loads for the report service: each URI names a page of the
    /// library (Fenterix.csproj names it so), of the kind that the provider casts it to, and each binding of the page names
    /// a property of what the report service and its paginator hand it. WPF does not load under Mono: the provider's URIs
    /// are read with Cecil, the pages as XML.
    /// </summary>
    public class ReportTemplateTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string ImageReportInfoItem = "Evvovik.Sidexis.Business.Common.Reporting.ImageReportInfoItem";

        private static readonly ModuleDefinition Library = ThemeDictionaryTests.ReadLibraryWithWpf();

        // The report's data: MediaFrameSingleImageReportBuilder hands the service one ImageReportInfoItem,
        // MediaWorkspaceReportBuilder a list of them, one a frame.
        private static readonly Dictionary<string, TypeReference> Data = new Dictionary<string, TypeReference>
        {
            { "SingleImage", Type(ImageReportInfoItem) },
            { "MultiImage", new GenericInstanceType(Library.Import(typeof(IEnumerable<>))) { GenericArguments = { Type(ImageReportInfoItem) } } },
        };

        [Fact]
        public void EachTemplateIsAPageOfTheLibraryThatBindsWhatTheReportServiceHandsIt()
        {
            var pages = ThemeDictionaryTests.LinkedPages();
            var uris = Type("Evvovik.Presentation.Reporting.ReportTemplateProvider").Resolve().Fields.Where(field => field.HasConstant && field.Name.EndsWith("_URI")).ToList();

            var missing = new List<string>();
            foreach (var uri in uris)
            {
                var link = ((string)uri.Constant).Replace("/Fenterix;component/", "");
                if (!pages.TryGetValue(link, out var file))
                {
                    missing.Add($"{uri.Name}: no page {link}");
                    continue;
                }

                var root = LightDeskViewsTests.Load(file);
                var words = uri.Name.Split('_').ToList(); // SINGLE_IMAGE_REPORT_URI, DEFAULT_HEADER_URI, ...
                var kind = words[words.Count - 2];
                if (kind == "REPORT")
                {
                    // Taken from the dictionary under the report type's name (ReportTypes.SingleImage, ...); its header,
                    // footer and content must be set before the service sets its data context.
                    var type = string.Concat(words.Take(words.Count - 2).Select(word => word.Substring(0, 1) + word.Substring(1).ToLowerInvariant()));
                    var document = root.Elements().SingleOrDefault(e => e.Name.LocalName == "ReportDocument" && (string)e.Attribute(XName.Get("Key", Xaml)) == type);
                    var content = document?.Elements().Where(e => !e.Name.LocalName.Contains(".")).ToList();
                    if (root.Name != XName.Get("ResourceDictionary", Presentation) || document == null
                        || !new[] { "Header", "Footer" }.All(p => document.Element(document.Name + "." + p) != null) || content.Count != 1)
                    {
                        missing.Add($"{uri.Name}: no ReportDocument {type} with header, footer and content");
                        continue;
                    }

                    // The content's data: the report's data as Context, and the layout (ReportPaginator.SetContentContext).
                    Bindings(content[0], Type("Evvovik.Sidexis.Presentation.Common.Reporting.ReportContentData"), Data[type], null, missing, uri.Name);
                }
                else if (kind == "STYLE")
                {
                    if (root.Name != XName.Get("ResourceDictionary", Presentation))
                        missing.Add($"{uri.Name}: not a ResourceDictionary");
                }
                else if (root.Name != XName.Get("UserControl", Presentation))
                {
                    missing.Add($"{uri.Name}: not a UserControl");
                }
                else
                {
                    // A header's or footer's data (ReportPaginator.RefreshDataContext).
                    Bindings(root, Type("Evvovik.Sidexis.Presentation.Common.Reporting.HeaderFooterViewModel"), null, null, missing, uri.Name);
                }
            }

            Assert.Equal(8, uris.Count);
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// Each binding path of the element and its children against their data; a data template's against the items
        /// of the nearest ItemsSource above it.
        /// </summary>
        private static void Bindings(XElement element, TypeReference data, TypeReference context, TypeReference items, List<string> missing, string at)
        {
            foreach (var attribute in element.Attributes())
            {
                var path = Regex.Match(attribute.Value, @"^\{Binding (Path=)?([\w.]+)").Groups[2].Value;
                if (path.Length == 0)
                    continue;

                var type = path.Split('.').Aggregate(data, (t, name) => t == null ? null : name == "Context" && context != null ? context : Property(t, name));
                if (type == null)
                    missing.Add($"{at}: {element.Name.LocalName}.{attribute.Name.LocalName} binds {path}, which {data.Name} lacks");
                else if (attribute.Name.LocalName == "ItemsSource")
                    items = type is GenericInstanceType list ? list.GenericArguments.Single() : null;
            }

            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "DataTemplate")
                    Bindings(child, items, null, null, missing, at);
                else
                    Bindings(child, data, context, items, missing, at);
            }
        }

        /// <summary>
        /// The type of the named property of the type or its base types in the library.
        /// </summary>
        private static TypeReference Property(TypeReference type, string name) =>
            ClientContainerTests.BaseTypes(type.Scope == Library ? type.Resolve() : null).SelectMany(t => t.Properties).FirstOrDefault(p => p.Name == name)?.PropertyType;

        private static TypeReference Type(string fullName) => Library.GetType(fullName);
    }
}
