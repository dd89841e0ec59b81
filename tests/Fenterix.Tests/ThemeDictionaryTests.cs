using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Evvovik.Sidexis.Client;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// A control that sets its own default style key gets its template from the style keyed by its type in the library's
    /// theme dictionary (Themes/Generic.xaml, which the assembly's ThemeInfo names on Windows, and the namespaces' dictionaries
    /// that it merges); the media frame selectors read their data templates from VelnoLin.Presentation.Scenes3D's dictionary under the ThemeKeys keys. WPF
    /// does not load under Mono: the controls and the template parts that their code looks up are read from the library
    /// with Cecil (WPF's bases from its reference assemblies), the styles from the dictionaries' XAML.
    /// </summary>
    public class ThemeDictionaryTests
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string FrameDictionaryInLibrary = "/Fenterix;component/VelnoLin.Presentation.Scenes3D/Themes/Generic.xaml";

        internal static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        private static readonly string LibraryPath = typeof(ClientConfiguration).Assembly.Location;

        [Fact]
        public void EachControlThatSetsItsDefaultStyleKeyHasItsStyleWithThePartsThatItsCodeLooksUp()
        {
            var library = ReadLibraryWithWpf();
            var wpf = new[] { "PresentationFramework", "PresentationCore", "WindowsBase" }
                .SelectMany(name => library.AssemblyResolver.Resolve(name).MainModule.Types).Where(type => type.IsPublic).ToList();

            var dictionaries = Dictionaries("/Fenterix;component/Themes/Generic.xaml").ToList();
            var styles = dictionaries.SelectMany(dictionary => dictionary.Root.Elements().Where(element => element.Name.LocalName == "Style"))
                .ToDictionary(style => TypeName(style, style.Attribute("TargetType").Value));

            var controls = library.GetTypes().Where(type => type.Methods.Any(method => method.IsConstructor && method.IsStatic && method.Body.Instructions
                .Any(i => i.OpCode == OpCodes.Ldsfld && ((FieldReference)i.Operand).Name == "DefaultStyleKeyProperty"))).ToList();
            Assert.Contains(controls, type => type.Name == "KeyboardIgnorantListBox");

            var missing = new List<string>();
            foreach (var control in controls)
            {
                if (!styles.TryGetValue(control.FullName, out var style))
                {
                    missing.Add(control.FullName + ": no style");
                    continue;
                }

                var parts = Template(style)?.Descendants().Where(element => Name(element) != null).ToDictionary(Name) ?? new Dictionary<string, XElement>();
                foreach (var (name, cast) in LookedUpParts(control))
                {
                    if (!parts.TryGetValue(name, out var part))
                        missing.Add($"{control.FullName}: no {name}");
                    else if (!Derives(ElementType(part, library, wpf), cast.FullName))
                        missing.Add($"{control.FullName}: {name} is a {part.Name.LocalName}, not a {cast.Name}");
                }
            }

            var frameTemplates = dictionaries.Single(dictionary => dictionary.Source == FrameDictionaryInLibrary).Root.Elements()
                .Select(element => element.Attribute(XName.Get("Key", XamlNamespace))?.Value).Where(key => key != null).ToList();
            var themeKeys = library.GetType("VelnoLin.Presentation.Scenes3D.ThemeKeys").Methods.Where(method => method.IsGetter)
                .Select(method => (string)method.Body.Instructions.Single(i => i.OpCode == OpCodes.Ldstr).Operand).ToList();
            missing.AddRange(themeKeys.Where(key => !frameTemplates.Any(template => template.Contains("ResourceId=" + key + "}")))
                .Select(key => "the frame dictionary: no " + key));

            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// The library, read with a resolver that finds WPF's assemblies as well (their reference assemblies, in the
        /// WpfReference folder).
        /// </summary>
        internal static ModuleDefinition ReadLibraryWithWpf()
        {
            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(Path.Combine(Path.GetDirectoryName(LibraryPath), "WpfReference"));
            return ModuleDefinition.ReadModule(LibraryPath, new ReaderParameters { AssemblyResolver = resolver });
        }

        /// <summary>
        /// The dictionary of a pack path in the library and the dictionaries that it merges, each a page of the library
        /// (its BAML a resource of the library) under its own path or the Link that Fenterix.csproj gives it.
        /// </summary>
        private static IEnumerable<(string Source, XElement Root)> Dictionaries(string source)
        {
            var links = LinkedPages();
            var resources = ModuleResourceDictionaryTests.LibraryResources();

            var sources = new Queue<string>(new[] { source });
            while (sources.Count > 0)
            {
                source = sources.Dequeue();
                var path = source.Substring(source.IndexOf(";component/", StringComparison.Ordinal) + 11);
                Assert.Contains(path.ToLowerInvariant().Replace(".xaml", ".baml"), resources);
                var document = XDocument.Load(Path.Combine(Root, links.TryGetValue(path, out var file) ? file : path));
                yield return (source, document.Root);
                foreach (var merged in document.Descendants().Where(element => element.Name.LocalName == "ResourceDictionary" && element.Attribute("Source") != null))
                    sources.Enqueue(merged.Attribute("Source").Value);
            }
        }

        /// <summary>
        /// The pages that Fenterix.csproj gives a Link: each one's file, under the root, by its path in the library.
        /// </summary>
        internal static Dictionary<string, string> LinkedPages() =>
            XDocument.Load(Path.Combine(Root, "Fenterix.csproj")).Descendants().Where(element => element.Name.LocalName == "Page" && element.Attribute("Link") != null)
                .ToDictionary(element => element.Attribute("Link").Value, element => (element.Attribute("Update") ?? element.Attribute("Include")).Value);

        /// <summary>
        /// The parts that the control's code, or that of a base class of the library, looks up in its template by name
        /// (GetTemplateChild, Template.FindName), each with the type that the code takes it as.
        /// </summary>
        private static IEnumerable<(string Name, TypeReference Cast)> LookedUpParts(TypeDefinition control)
        {
            foreach (var type in ClientContainerTests.BaseTypes(control))
            {
                foreach (var call in type.Methods.Where(method => method.HasBody).SelectMany(method => method.Body.Instructions)
                             .Where(i => i.OpCode.FlowControl == FlowControl.Call && ((MethodReference)i.Operand).Name is var name
                                         && (name == "GetTemplateChild" || name == "FindName" && ((MethodReference)i.Operand).DeclaringType.Name == "FrameworkTemplate")))
                {
                    var part = new[] { call.Previous, call.Previous?.Previous, call.Previous?.Previous?.Previous }.First(i => i?.OpCode == OpCodes.Ldstr);
                    yield return ((string)part.Operand, (TypeReference)call.Next.Operand);
                }
            }
        }

        /// <summary>
        /// The control template of a style: its Template setter's value, or the template of the dictionary that it names.
        /// </summary>
        private static XElement Template(XElement style)
        {
            var setter = style.Elements().FirstOrDefault(element => element.Name.LocalName == "Setter" && element.Attribute("Property")?.Value == "Template");
            var resource = setter?.Attribute("Value")?.Value;
            return resource == null
                ? setter?.Elements().SingleOrDefault()?.Elements().SingleOrDefault()
                : style.Parent.Elements().Single(element => element.Attribute(XName.Get("Key", XamlNamespace))?.Value == resource.Substring(16).TrimEnd('}'));
        }

        private static string Name(XElement element) => (element.Attribute(XName.Get("Name", XamlNamespace)) ?? element.Attribute("Name"))?.Value;

        /// <summary>
        /// The full name of a type that XAML names ({x:Type prefix:Name} or prefix:Name) in a clr-namespace.
        /// </summary>
        private static string TypeName(XElement at, string value)
        {
            var name = value.Replace("{x:Type ", string.Empty).TrimEnd('}').Split(':');
            return at.GetNamespaceOfPrefix(name[0]).NamespaceName.Substring(14).Split(';')[0] + "." + name[1];
        }

        private static TypeDefinition ElementType(XElement element, ModuleDefinition library, List<TypeDefinition> wpf) =>
            element.Name.NamespaceName.StartsWith("clr-namespace:")
                ? library.GetType(element.Name.NamespaceName.Substring(14).Split(';')[0] + "." + element.Name.LocalName)
                : wpf.First(type => type.Name == element.Name.LocalName && type.Namespace.StartsWith("System.Windows"));

        private static bool Derives(TypeDefinition type, string baseType)
        {
            for (; type != null; type = type.BaseType?.Resolve())
            {
                if (type.FullName == baseType)
                    return true;
            }

            return false;
        }
    }
}
