using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Evvovik.Presentation.VolumeAdjustment;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The views of the 3D examination (158) and of the volume adjustment's panorama curve step (168). WPF does not load
    /// under Mono: the views and dictionaries are read as XML, the view models and layouts with Cecil.
    /// </summary>
    public class ExaminationViewsTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string FrameViewModel = "VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameViewModel";

        internal static readonly ModuleDefinition Library = ModuleDefinition.ReadModule(typeof(FenterixModuleBase).Assembly.Location);

        /// <summary>
        /// The workspace's view shows its view model's layout; the 3D module's dictionary (the page that its URI names in
        /// the library) has a data template for the layout view model of each layout of 131, which shows each of its
        /// frames and binds nothing that the view model lacks.
        /// </summary>
        [Fact]
        public void EachLayoutOf131HasADataTemplateThatShowsItsFrames()
        {
            Assert.Equal("{Binding Layout}", (string)XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "158_EvvovikPresentationImaging3D/src/Imaging3DWorkspaceView.xaml")).Root.Attribute("Content"));

            var uri = Library.GetType("Evvovik.Presentation.Imaging3D.Imaging3DModule").Methods.Where(m => m.IsConstructor && m.HasBody)
                .SelectMany(m => m.Body.Instructions).Select(i => i.Operand).OfType<string>().Single(s => s.StartsWith("pack://"));
            var link = uri.Substring(uri.IndexOf(",,,/", StringComparison.Ordinal) + 4).Replace(";component/", "/");
            var templates = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, ThemeDictionaryTests.LinkedPages()[link])).Root.Elements(XName.Get("DataTemplate", Presentation))
                .ToDictionary(t => DataType(t), t => t);

            // The layouts' own contracts (IGalaxisLayout, ...) that the classes of 131 implement, each the model of the
            // layout view models that derive from Imaging3DLayoutViewModel<contract> (a ceph template serves both ceph views).
            var layouts = Library.Types.Where(t => t.Namespace == "Evvovik.Business.Imaging3D" && t.IsClass)
                .SelectMany(t => t.Interfaces.Select(i => i.Resolve()))
                .Where(i => i.Interfaces.Any(b => b.FullName == "Evvovik.Business.Imaging3D.Contracts.IImaging3DLayout"))
                .Select(i => i.FullName).Distinct().ToList();
            var missing = new List<string>();
            foreach (var layout in layouts)
            {
                var viewModels = Library.Types.Where(t => t.BaseType is GenericInstanceType b && b.ElementType.Name == "Imaging3DLayoutViewModel`1"
                    && b.GenericArguments[0].FullName == layout).ToList();
                if (viewModels.Count == 0)
                    missing.Add($"{layout}: no layout view model");
                foreach (var viewModel in viewModels)
                {
                    if (!templates.TryGetValue(viewModel.FullName, out var template))
                    {
                        missing.Add($"{layout}: no data template for {viewModel.FullName}");
                        continue;
                    }

                    var bound = template.Descendants().SelectMany(e => e.Attributes()).Select(a => Regex.Match(a.Value, @"^\{Binding (\w+)\}$").Groups[1].Value)
                        .Where(p => p.Length > 0).ToList();
                    missing.AddRange(bound.Where(p => Property(viewModel, p) == null).Select(p => $"{viewModel.Name} binds {p}, which it lacks"));
                    missing.AddRange(Properties(viewModel).Where(p => p.Name != "CurrentMediaFrame" && IsFrame(p.PropertyType) && !bound.Contains(p.Name))
                        .Select(p => $"{viewModel.Name}: frame {p.Name} is not shown"));
                }
            }

            Assert.Equal(3, layouts.Count);
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// The tab that the volume adjustment opens on shows the curve editor's view over the screen view model's editor,
        /// which binds the curve presets, the rotation and both frames of the view model.
        /// </summary>
        [Fact]
        public void ThePanoramaTabShowsTheCurveEditor()
        {
            var screen = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "168_EvvovikPresentationVolumeAdjustm/src/VolumeAdjustmentScreenView.xaml")).Root;
            var initial = Library.GetType("Evvovik.Presentation.VolumeAdjustment.VolumeAdjustmentScreenViewModel").Methods.Single(m => m.IsConstructor)
                .Body.Instructions.Single(i => (i.Operand as FieldReference)?.Name == "_currentTabIndex").Previous;
            var initialTab = initial.Operand is sbyte index ? index : initial.OpCode.Code - Code.Ldc_I4_0;
            var tab = screen.Descendants(XName.Get("TabItem", Presentation)).ElementAt(initialTab).Elements().Single();
            Assert.Equal("{Binding PanoramaCurveEditorViewModel}", (string)tab.Attribute("DataContext"));
            var viewType = tab.Name.NamespaceName.Substring("clr-namespace:".Length) + "." + tab.Name.LocalName;
            var view = Directory.GetFiles(Path.Combine(ThemeDictionaryTests.Root, "168_EvvovikPresentationVolumeAdjustm/src"), "*.xaml").Select(XDocument.Load)
                .Single(x => (string)x.Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")) == viewType);
            var bound = view.Descendants().SelectMany(e => e.Attributes()).Select(a => Regex.Match(a.Value, @"^\{Binding (\w+)\}$").Groups[1].Value)
                .Where(p => p.Length > 0).ToList();
            var viewModel = Library.GetType(typeof(PanoramaCurveEditorViewModel).FullName);
            Assert.Empty(bound.Where(p => Property(viewModel, p) == null));
            Assert.Empty(new[] { "PanoramaCurveNames", "PanoramaCurve", "Rotation", "PanoramaFrame", "AxialFrame" }.Except(bound));
        }

        /// <summary>The full name of the type that a data template's DataType names ({x:Type prefix:Name}).</summary>
        private static string DataType(XElement template)
        {
            var name = Regex.Match((string)template.Attribute("DataType") ?? "", @"^\{x:Type (\w+):(\w+)\}$");
            return template.GetNamespaceOfPrefix(name.Groups[1].Value)?.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.Groups[2].Value;
        }

        /// <summary>The properties of the type and its base types in the library.</summary>
        private static IEnumerable<PropertyDefinition> Properties(TypeReference type) =>
            ClientContainerTests.BaseTypes(type.Scope == Library ? type.Resolve() : null).SelectMany(t => t.Properties);

        internal static PropertyDefinition Property(TypeReference type, string name) => Properties(type).FirstOrDefault(p => p.Name == name);

        private static bool IsFrame(TypeReference type) =>
            type.FullName == FrameViewModel || type.Scope == Library && type.Resolve()?.Interfaces.Any(IsFrame) == true;
    }
}
