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
    /// The views of the 3D examination (Evvovik.Presentation.Imaging3D) and of the volume adjustment's tilt head and panorama curve steps (Evvovik.Presentation.VolumeAdjustment). WPF does not load
    /// under Mono: the views and dictionaries are read as XML, the view models and layouts with Cecil.
    /// </summary>
    public class ExaminationViewsTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string VolumeAdjustment = "src/Evvovik/Presentation/VolumeAdjustment";
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string FrameViewModel = "VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameViewModel";

        internal static readonly ModuleDefinition Library = ModuleDefinition.ReadModule(typeof(FenterixModuleBase).Assembly.Location);

        /// <summary>
        /// The workspace's view shows its view model's layout; the 3D module's dictionary (the page that its URI names in
        /// the library) has a data template for the layout view model of each layout of Evvovik.Business.Imaging3D, which shows each of its
        /// frames and binds nothing that the view model lacks.
        /// </summary>
        [Fact]
        public void EachImaging3DLayoutHasADataTemplateThatShowsItsFrames()
        {
            Assert.Equal("{Binding Layout}", (string)XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "src/Evvovik/Presentation/Imaging3D/Imaging3DWorkspaceView.xaml")).Root.Attribute("Content"));

            var templates = ModuleTemplates("Evvovik.Presentation.Imaging3D.Imaging3DModule").ToDictionary(t => DataType(t), t => t);

            // The layouts' own contracts (IGalaxisLayout, ...) that the classes of Evvovik.Business.Imaging3D implement, each the model of the
            // layout view models that derive from Imaging3DLayoutViewModel<contract> (the keyed ceph template serves both ceph views).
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

                    var bound = Bound(template);
                    missing.AddRange(bound.Where(p => Property(viewModel, p) == null).Select(p => $"{viewModel.Name} binds {p}, which it lacks"));
                    missing.AddRange(Properties(viewModel).Where(p => p.Name != "CurrentMediaFrame" && IsFrame(p.PropertyType) && !bound.Contains(p.Name))
                        .Select(p => $"{viewModel.Name}: frame {p.Name} is not shown"));
                }
            }

            Assert.Equal(3, layouts.Count);
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// The toolbar's ApPa and Lateral widgets switch the 3D workspace between the two ceph layout view models, and the
        /// frame views build their scene from their first frame view model only: each layout view model that the factory
        /// makes has a data template of its own type, so that WPF makes new frame views for a switched layout, which shows
        /// a template of its type or of a base type (by its key).
        /// </summary>
        [Fact]
        public void EachLayoutViewModelThatTheFactoryMakesHasADataTemplateOfItsOwn()
        {
            var templates = ModuleTemplates("Evvovik.Presentation.Imaging3D.Imaging3DModule").ToList();
            var factory = Library.GetType("Evvovik.Presentation.Imaging3D.Layouts.Imaging3DLayoutViewModelFactory");
            var made = ClientContainerTests.Calls(factory, m => m.Name == ".ctor" && m.DeclaringType.Name.EndsWith("LayoutViewModel"))
                .Where(i => i.OpCode == OpCodes.Newobj).Select(i => ((MethodReference)i.Operand).DeclaringType.Resolve()).Distinct().ToList();
            Assert.Equal(4, made.Count);
            foreach (var viewModel in made)
            {
                var own = templates.SingleOrDefault(t => t.Attribute(Xaml + "Key") == null && DataType(t) == viewModel.FullName);
                Assert.True(own != null, $"no data template of its own for {viewModel.Name}");
                var shows = own.Descendants().Select(e => (string)e.Attribute("ContentTemplate")).FirstOrDefault(a => a != null);
                var key = Regex.Match(shows ?? "", @"^\{StaticResource (\w+)\}$").Groups[1].Value;
                var shown = key.Length == 0 ? own : templates.Single(t => (string)t.Attribute(Xaml + "Key") == key);
                Assert.Contains(DataType(shown), ClientContainerTests.BaseTypes(viewModel).Select(t => t.FullName));
            }
        }

        /// <summary>
        /// A press on a frame of a 3D layout makes it the layout's current frame: each element of the layout templates that
        /// shows a frame takes the frames' style, whose template attaches Evvovik.Presentation.Imaging3D's selection behaviour to the presenter of
        /// the frame (whose DataContext is its content, the frame) with the layout, the DataContext of the element.
        /// </summary>
        [Fact]
        public void EachFrameOfThe3DLayoutsSelectsItselfAsTheLayoutsCurrentFrame()
        {
            var templates = ModuleTemplates("Evvovik.Presentation.Imaging3D.Imaging3DModule").ToList();
            var behavior = Library.GetType("Evvovik.Presentation.Imaging3D.SelectCurrentImagingMediaFrameBehavior");
            var frames = templates.SelectMany(t => t.Descendants().Where(e => Property(Library.GetType(DataType(t)), LightDeskViewsTests.Path((string)e.Attribute("Content")) ?? "") is { } p && IsFrame(p.PropertyType))).ToList();
            Assert.Equal(13, frames.Count);
            foreach (var frame in frames)
            {
                Assert.Equal("ContentControl", frame.Name.LocalName);
                var style = templates[0].Parent.Elements(XName.Get("Style", Presentation)).Single(s => (string)frame.Attribute("Style") == $"{{StaticResource {(string)s.Attribute(Xaml + "Key")}}}");
                var presenter = style.Descendants(XName.Get("ControlTemplate", Presentation)).SingleOrDefault()?.Descendants().Single(e => e.Name.LocalName == "ContentPresenter");
                Assert.Equal("ContentPresenter", presenter?.Name.LocalName);
                var selection = presenter.Element(XName.Get("Interaction.Behaviors", "clr-namespace:System.Windows.Interactivity;assembly=System.Windows.Interactivity")).Elements().Single();
                Assert.Equal(behavior.FullName, TypeOf(selection));
                Assert.Equal("{Binding DataContext, RelativeSource={RelativeSource AncestorType=ContentControl}}", (string)selection.Attribute("Layout"));
            }

            Assert.Equal("Evvovik.Presentation.Imaging3D.Contracts.IImaging3DLayoutViewModel", Property(behavior, "Layout").PropertyType.FullName);
        }

        /// <summary>
        /// The tab that the volume adjustment opens on shows the screen view model's editor through the screen's data
        /// template of the editor's class, the curve editor's view, which binds the curve presets and both frames of the
        /// view model, and turns the curve with the first commit's rotator: the view's code hands it the view model (a
        /// plain property, which no binding sets), and it turns around the centre of an element of the view, with an image
        /// to take the mouse.
        /// </summary>
        [Fact]
        public void ThePanoramaTabShowsTheCurveEditor()
        {
            var initial = Library.GetType("Evvovik.Presentation.VolumeAdjustment.VolumeAdjustmentScreenViewModel").Methods.Single(m => m.IsConstructor)
                .Body.Instructions.Single(i => (i.Operand as FieldReference)?.Name == "_currentTabIndex").Previous;
            var (tab, view, viewType, shownType) = ScreenTab(initial.Operand is sbyte index ? index : initial.OpCode.Code - Code.Ldc_I4_0);
            Assert.Equal(("{Binding PanoramaCurveEditorViewModel}", typeof(PanoramaCurveEditorViewModel).FullName), ((string)tab.Attribute("Content"), shownType));
            var bound = Bound(view);
            var viewModel = Library.GetType(typeof(PanoramaCurveEditorViewModel).FullName);
            Assert.Empty(bound.Where(p => Property(viewModel, p) == null));
            Assert.Empty(new[] { "PanoramaCurveNames", "PanoramaCurve", "PanoramaFrame", "AxialFrame" }.Except(bound));

            var rotator = view.Descendants().Single(e => TypeOf(e) == $"{typeof(TiltHeadViewModel).Namespace}.{nameof(PanoramaCurveRotatorView)}");
            Assert.NotEmpty(ClientContainerTests.Calls(viewType, m => m.Name == "set_ViewModel" && m.DeclaringType.Name == nameof(PanoramaCurveRotatorView)));
            var names = view.Descendants().Select(e => (string)e.Attribute(Xaml + "Name")).ToList();
            Assert.All(new[] { "TargetControlWidth", "TargetControlHeight" },
                size => Assert.Contains(Regex.Match((string)rotator.Attribute(size) ?? "", @"ElementName=(\w+)").Groups[1].Value, names));
            var image = (string)XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, VolumeAdjustment, "PanoramaCurveRotatorView.xaml")).Descendants()
                .Single(e => (string)e.Attribute(Xaml + "Name") == "rotImg").Attribute("Source") ?? "";
            Assert.Contains(image.Substring(image.IndexOf(";component/", StringComparison.Ordinal) + 11).ToLowerInvariant(), ModuleResourceDictionaryTests.LibraryResources());
        }

        /// <summary>
        /// Confirming or cancelling the volume adjustment takes its screen away: the screen model's reset looks the screen
        /// up under the category under which the panorama region editor registers it (Cecil: the category loaded before
        /// each call).
        /// </summary>
        [Fact]
        public void ConfirmOrCancelUnregistersTheVolumeAdjustmentScreenUnderItsCategory()
        {
            object CategoryBefore(string type, string method, string callee)
            {
                var call = Library.GetType(type).Methods.Single(m => m.Name == method)
                    .Body.Instructions.Single(i => i.Operand is MethodReference m && $"{m.DeclaringType.Name}.{m.Name}" == callee);
                while (call.OpCode.Code != Code.Ldc_I4)
                    call = call.Previous;
                return call.Operand;
            }
            Assert.Equal(CategoryBefore("Evvovik.Presentation.VolumeAdjustment.PanoramaRegionEditorCapability", "Execute", "LayoutableView..ctor"),
                CategoryBefore("Evvovik.Business.VolumeAdjustment.VolumeAdjustmentScreenModel", "ResetView", "ILayoutManager.GetRegisteredViewsByCategory"));
        }

        /// <summary>
        /// The tilt head tab shows the tilt head view over the screen view model's tilt head view model: each ceph
        /// presenter shows a frame that the view model's constructor has the frame factory build from one of the model's
        /// two ceph projections, with the thick slice view's style in VelnoLin.Presentation.Scenes3D's theme dictionary, which sets the media frame
        /// template (the thick slice view has no default style); the rotation control's angle is bound, and all that the
        /// view binds the view model has.
        /// </summary>
        [Fact]
        public void TheTiltHeadTabShowsTheCephFramesAndTakesTheAngle()
        {
            var (tab, view, _, _) = ScreenTab(0);
            Assert.Equal("{Binding TiltHeadViewModel}", (string)tab.Attribute("DataContext"));
            var viewModel = Library.GetType(typeof(TiltHeadViewModel).FullName);
            Assert.Empty(Bound(view).Where(p => Property(viewModel, p) == null));
            Assert.Equal("{Binding Angle}", (string)view.Descendants().Single(e => TypeOf(e) == $"{viewModel.Namespace}.{nameof(RotationControl)}").Attribute("Angle"));

            var dictionary = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, ThemeDictionaryTests.LinkedPages()["VelnoLin.Presentation.Scenes3D/Themes/Generic.xaml"]));
            var style = dictionary.Root.Elements(XName.Get("Style", Presentation)).Single(e => ((string)e.Attribute("TargetType")).EndsWith(":MediaFrameVolThickSliceView}"));
            Assert.Equal("{StaticResource MediaFrameViewTemplate}", (string)style.Elements().Single(e => (string)e.Attribute("Property") == "Template").Attribute("Value"));
            var constructor = viewModel.Methods.Single(m => m.IsConstructor).Body.Instructions;
            var projections = new List<string>();
            foreach (var presenter in view.Descendants().Where(e => e.Name.LocalName == "MediaFrameVolThickSliceView"))
            {
                Assert.Equal("{DynamicResource {x:Type scenes:MediaFrameVolThickSliceView}}", (string)presenter.Attribute("Style"));
                var frame = Regex.Match((string)presenter.Attribute("DataContext") ?? "", @"^\{Binding (\w+)\}$").Groups[1].Value;
                var set = constructor.Single(i => (i.Operand as FieldReference)?.Name == $"<{frame}>k__BackingField");
                Assert.Equal("CreateViewModel", ((MethodReference)set.Previous.Operand).Name);
                projections.Add(((MethodReference)set.Previous.Previous.Operand).Name);
            }

            Assert.Equal(new[] { "get_CephApModel", "get_CephLateralModel" }, projections.OrderBy(p => p));
        }

        /// <summary>
        /// The screen's tab's content, and the view (the root of its page) and view type that it names, or that the screen's
        /// data template shows for a content control, with the type that the template is for.
        /// </summary>
        private static (XElement Tab, XElement View, TypeDefinition ViewType, string ShownType) ScreenTab(int index)
        {
            var screen = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, VolumeAdjustment, "VolumeAdjustmentScreenView.xaml")).Root;
            var tab = screen.Descendants(XName.Get("TabItem", Presentation)).ElementAt(index).Elements().Single();
            var template = tab.Name.LocalName == "ContentControl" ? screen.Descendants(XName.Get("DataTemplate", Presentation)).Single() : null;
            var shown = template?.Elements().Single() ?? tab;
            var view = Directory.GetFiles(Path.Combine(ThemeDictionaryTests.Root, VolumeAdjustment), "*.xaml").Select(XDocument.Load)
                .Single(x => (string)x.Root.Attribute(Xaml + "Class") == TypeOf(shown)).Root;
            return (tab, view, Library.GetType(TypeOf(shown)), template == null ? null : DataType(template));
        }

        /// <summary>
        /// The 3D desk's frame menu item "Show inspection window" toggles the panorama inspector's visibility: the Galaxis
        /// layout's template shows the inspector's view over the inspectable panorama (in its cell, after it) with the
        /// inspector's view model as its DataContext, and the view shows and hides by that view model's visibility.
        /// </summary>
        [Fact]
        public void TheGalaxisLayoutShowsThePanoramaInspectorOverThePanoramaByItsVisibility()
        {
            var layout = Library.GetType("Evvovik.Presentation.Imaging3D.Layouts.GalaxisLayoutViewModel");
            var cells = ModuleTemplates("Evvovik.Presentation.Imaging3D.Imaging3DModule").Single(t => DataType(t) == layout.FullName).Elements().Single().Elements().ToList();
            var inspector = cells.Single(e => TypeOf(e) == "Evvovik.Presentation.Imaging3D.PanoramaInspectorView");
            var panorama = cells.Single(e => (string)e.Attribute("Content") == "{Binding InspectablePanoramaVolume}");
            string Cell(XElement e) => string.Join(",", new[] { "Grid.Row", "Grid.Column", "Grid.RowSpan", "Grid.ColumnSpan" }.Select(a => (string)e.Attribute(a)));
            Assert.Equal(Cell(panorama), Cell(inspector));
            Assert.True(cells.IndexOf(inspector) > cells.IndexOf(panorama));
            var viewModel = LightDeskViewsTests.Path((string)inspector.Attribute("DataContext"))?.Split('.')
                .Aggregate((TypeReference)layout, (t, p) => LightDeskViewsTests.Property(t, p)?.PropertyType);
            Assert.Equal("Evvovik.Presentation.Imaging3D.Contracts.IPanoramaInspectorViewModel", viewModel?.FullName);
            var view = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "src/Evvovik/Presentation/Imaging3D/PanoramaInspectorView.xaml")).Root;
            Assert.Equal("Visibility", LightDeskViewsTests.Path((string)view.Attribute("Visibility")));
            Assert.Equal("System.Windows.Visibility", LightDeskViewsTests.Property(viewModel, "Visibility").PropertyType.FullName);
        }

        /// <summary>
        /// The transfer function editor's bone-shift slider spans its frame's range: the layout manager sets the view's
        /// DataContext before the view model's model, through which the range and the shift read, so the slider's
        /// bindings follow the change that the model's setter tells of for each of them.
        /// </summary>
        [Fact]
        public void TheBoneShiftSliderTakesItsRangeOnceTheEditorsModelIsSet()
        {
            var slider = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "src/Evvovik/Presentation/Transferfunction/TransferFunctionEditorView.xaml")).Root
                .Descendants(XName.Get("Slider", Presentation)).Single();
            var bindings = new[] { "Minimum", "Maximum", "Value" }.Select(a => (string)slider.Attribute(a)).ToList();
            Assert.DoesNotContain(bindings, b => b.Contains("OneTime"));
            var setter = Library.GetType("Evvovik.Presentation.Transferfunction.TransferFunctionEditorViewModel").Methods.Single(m => m.Name == "set_Model").Body.Instructions;
            var stored = setter.First(i => i.OpCode == OpCodes.Stsfld).Offset;
            var told = setter.Where(i => i.OpCode == OpCodes.Ldtoken && i.Offset > stored).Select(i => (i.Operand as MethodReference)?.Name);
            Assert.Empty(bindings.Select(b => "get_" + LightDeskViewsTests.Path(b)).Except(told));
        }

        /// <summary>The full name of the type that a XAML element of a clr-namespace names.</summary>
        private static string TypeOf(XElement element) =>
            element.Name.NamespaceName.StartsWith("clr-namespace:") ? element.Name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] + "." + element.Name.LocalName : null;

        /// <summary>The properties that the view's plain bindings ({Binding Name}) name.</summary>
        internal static List<string> Bound(XElement view) =>
            view.Descendants().SelectMany(e => e.Attributes()).Select(a => Regex.Match(a.Value, @"^\{Binding (\w+)\}$").Groups[1].Value).Where(p => p.Length > 0).ToList();

        /// <summary>The data templates of a module's dictionary.</summary>
        internal static IEnumerable<XElement> ModuleTemplates(string module) => ModuleDictionary(module).Elements(XName.Get("DataTemplate", Presentation));

        /// <summary>A module's dictionary: the page that the URI in the module's constructor names in the library.</summary>
        internal static XElement ModuleDictionary(string module)
        {
            var uri = Library.GetType(module).Methods.Where(m => m.IsConstructor && m.HasBody)
                .SelectMany(m => m.Body.Instructions).Select(i => i.Operand).OfType<string>().Single(s => s.StartsWith("pack://"));
            var link = uri.Substring(uri.IndexOf(",,,/", StringComparison.Ordinal) + 4).Replace(";component/", "/");
            return XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, ThemeDictionaryTests.LinkedPages()[link])).Root;
        }

        /// <summary>The full name of the type that a data template's DataType names ({x:Type prefix:Name}).</summary>
        internal static string DataType(XElement template) => TypeNamed(template, "DataType");

        /// <summary>The full name of the type that an element's attribute names ({x:Type prefix:Name}).</summary>
        internal static string TypeNamed(XElement template, string attribute)
        {
            var name = Regex.Match((string)template.Attribute(attribute) ?? "", @"^\{x:Type (\w+):(\w+)\}$");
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
