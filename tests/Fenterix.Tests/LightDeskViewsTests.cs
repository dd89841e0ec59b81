using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Presentation.Common;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The light desk's view (Evvovik.Presentation.MediaDisplay) and view model, the toolbars' template (VelnoLin.Shell), the workspace list (Evvovik.Presentation.MediaWorkspaceNavigation), the object
    /// browser (Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser) and the compare desk's frame container (Evvovik.Presentation.MediaCompare). WPF does not load under Mono: the views and
    /// dictionaries are read as XML, their view models with Cecil (ExaminationViewsTests' helpers).
    /// </summary>
    public class LightDeskViewsTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] Scopes = { "DataTemplate", "ControlTemplate", "ItemsPanelTemplate", "Style" };

        /// <summary>
        /// The light desk's list shows the view model's elements, each at its place, a frame's view by the frame template
        /// selector with a thumb that moves it; the view hands its size on; each handler of the view's code (a method
        /// taking an object and event arguments) is wired.
        /// </summary>
        [Fact]
        public void TheLightDeskListShowsTheElementsAndEachHandlerOfTheViewIsWired()
        {
            var view = Load("src/Evvovik/Presentation/MediaDisplay/LightDeskWorkspaceView.xaml");
            var list = Named(view, "MediaFrameList");
            var viewModel = Type("Evvovik.Presentation.MediaDisplay.LightDeskWorkspaceViewModel");
            Assert.Equal("MediaWorkspaceElementViewModels", Path((string)list.Attribute("ItemsSource")));
            // The wheel's handler sets the list's selection, which would end a one-way binding to the current element.
            Assert.Equal("{Binding CurrentElement}", (string)list.Attribute("SelectedItem"));
            Assert.Empty(Unbound(view, viewModel));
            var templates = list.Descendants(XName.Get("DataTemplate", Presentation)).ToDictionary(ExaminationViewsTests.DataType);
            const string frameViewModel = "Evvovik.Presentation.MediaDisplay.LightDeskMediaFrameViewModel";
            var frame = templates[frameViewModel].Descendants().Single(e => Path((string)e.Attribute("Content")) == "InnerViewModel");
            Assert.Contains("MediaFrameTemplateSelectorKey", (string)frame.Attribute("ContentTemplateSelector"));
            Assert.Empty(templates.SelectMany(t => Unbound(t.Value, Type(t.Key))));
            // The thumb whose drag the view's handlers turn into a move of its element (the frame, its DataContext).
            Assert.Single(templates[frameViewModel].Descendants(XName.Get("Thumb", Presentation)));

            // A frame stands where its inner view model (which tells of each move) puts it, at its own z-index, hidden while
            // another frame is maximized; a placeholder has a style of its own.
            var selector = list.Elements().Single(e => e.Name.LocalName.EndsWith(".ItemContainerStyleSelector")).Elements().Single();
            Assert.Equal("LightDeskWorkspaceItemContainerStyleSelector", selector.Name.LocalName);
            var styles = selector.Elements().ToDictionary(e => e.Name.LocalName.Split('.').Last(), e => e.Elements().Single());
            Assert.Equal(new[] { "Canvas.Left=InnerViewModel.X", "Canvas.Top=InnerViewModel.Y", "Panel.ZIndex=ZIndex", "Visibility=Visibility" },
                styles["LightDeskItemStyle"].Elements().Select(e => $"{(string)e.Attribute("Property")}={Path((string)e.Attribute("Value"))}"));
            Assert.Empty(Unbound(styles["LightDeskItemStyle"], Type(frameViewModel)));
            Assert.Equal(3, Paths(styles["PlaceholderStyle"]).Count());
            Assert.Empty(Unbound(styles["PlaceholderStyle"], Type("Evvovik.Presentation.MediaDisplay.PlaceholderViewModel")));

            // The desk's size reaches the view model, which lays the frames out and maximizes them against it.
            var code = Type("Evvovik.Presentation.MediaDisplay.LightDeskWorkspaceView").Resolve();
            var sized = code.Methods.Where(m => m.HasBody && m.Body.Instructions.Any(i => (i.Operand as MethodReference)?.Name == "set_LightDeskSize"));
            Assert.Contains((string)list.Attribute("SizeChanged"), sized.Select(m => m.Name));
            var wired = code.Methods.Where(m => m.HasBody).SelectMany(m => m.Body.Instructions).Where(i => i.OpCode == OpCodes.Ldftn)
                .Select(i => ((MethodReference)i.Operand).Name).ToList();
            var handlers = code.Methods.Where(m => m.Parameters.Count == 2 && m.Parameters[0].ParameterType.FullName == "System.Object"
                && m.Parameters[1].ParameterType.Name.EndsWith("EventArgs") && !m.IsVirtual && !m.Name.StartsWith("<")).Select(m => m.Name).ToList();
            // A handler on an element of the library's own types is wired by name from the compiled page, not in Connect.
            wired.AddRange(view.DescendantsAndSelf().SelectMany(e => e.Attributes()).Select(a => a.Value));
            Assert.Contains("OnElementEdited", handlers);
            Assert.Empty(handlers.Except(wired));
        }

        /// <summary>
        /// A toolbar's accordion shows each of its items (a category's widgets) by the category's name over the views of
        /// its widgets.
        /// </summary>
        [Fact]
        public void AToolbarSectionShowsItsCategoryAndTheViewsOfItsWidgets()
        {
            var style = Load("src/VelnoLin/Shell/Themes/Generic.xaml").Elements(XName.Get("Style", Presentation))
                .Single(s => ((string)s.Attribute("TargetType")).EndsWith(":ToolbarView}"));
            var accordion = style.Descendants().Single(e => (string)e.Attribute(XName.Get("Name", Xaml)) == "PART_Accordion");
            var item = Type("VelnoLin.Shell.Widgets.WidgetToolbarItemViewModel");
            var template = accordion.Descendants(XName.Get("DataTemplate", Presentation)).Single(t => t.Attribute("DataType") != null && ExaminationViewsTests.DataType(t) == item.FullName);
            var widgets = ExaminationViewsTests.Property(item, Path((string)template.Elements().Single().Attribute("ItemsSource")));
            Assert.Equal("VelnoLin.Shell.Widgets.Contracts.IWidgetView", ((GenericInstanceType)widgets.PropertyType).GenericArguments.Single().FullName);
            var header = accordion.Elements().Single(e => e.Name.LocalName.EndsWith(".ItemHeaderTemplate")).Elements().Single();
            Assert.NotEmpty(Paths(header));
            Assert.Empty(Unbound(template, item).Concat(Unbound(header, item)));
        }

        /// <summary>
        /// The workspace list shows the session's workspaces and the one chosen, each by its icon and title with a button
        /// that closes it.
        /// </summary>
        [Fact]
        public void TheWorkspaceListShowsTheWorkspacesAndTheChosenOne()
        {
            var list = Named(Load("src/Evvovik/Presentation/MediaWorkspaceNavigation/MediaWorkspaceNavigationView.xaml"), "Workspaces");
            var viewModel = Type("Evvovik.Presentation.MediaWorkspaceNavigation.MediaWorkspaceNavigationViewModel");
            Assert.Equal("Items", Path((string)list.Attribute("ItemsSource")));
            Assert.Equal("SelectedItem", Path((string)list.Attribute("SelectedItem")));
            Assert.Empty(Unbound(list, viewModel));
            var template = list.Descendants(XName.Get("DataTemplate", Presentation)).Single();
            Assert.Empty(Unbound(template, Type("Evvovik.Presentation.MediaWorkspaceNavigation.MediaWorkspaceNavigationItemViewModel")));
            var close = template.Descendants().Select(e => (string)e.Attribute("Command")).Single(c => c != null);
            Assert.StartsWith("{Binding DataContext.CloseItemCommand,", close);
            Assert.NotNull(ExaminationViewsTests.Property(viewModel, "CloseItemCommand"));
        }

        /// <summary>
        /// The object browser shows the selected frame's annotations, view filters (each in the filter view, which shows
        /// its view model) and data filters (each in the filter control over its parameters).
        /// </summary>
        [Fact]
        public void TheObjectBrowserShowsTheSelectedFramesAnnotationsAndFilters()
        {
            const string folder = "src/Evvovik/Presentation/MediaDisplay/Widgets/ObjectBrowser/";
            var view = Load(folder + "Widget/ObjectBrowserWidgetView.xaml");
            var viewModel = Type("Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget.ObjectBrowserWidgetViewModel");
            var shown = new Dictionary<string, string>();
            foreach (var name in new[] { "AnnotationsItemsControl", "ViewFiltersItemsControl", "DataFiltersItemsControl" })
            {
                var control = Named(view, name);
                var path = Path((string)control.Attribute("ItemsSource"));
                var items = path.Split('.').Aggregate((TypeReference)viewModel, (t, p) => ExaminationViewsTests.Property(t, p)?.PropertyType);
                var element = ((GenericInstanceType)items).GenericArguments.Single();
                var template = control.Descendants(XName.Get("DataTemplate", Presentation)).Single();
                Assert.Empty(Unbound(template, element));
                shown[path] = string.Join(" ", Paths(template).Concat(template.Descendants().Select(e => e.Name.LocalName)));
            }

            Assert.Equal(new[] { "SelectedFrame.Annotations", "SelectedFrame.DataFilters", "SelectedFrame.ViewFilters" }, shown.Keys.OrderBy(k => k));
            Assert.Empty(new[] { "TypeIcon", "CurrentValue", "IsVisible", "RemoveCommand", "BringIntoFocusCommand" }.Where(p => !shown["SelectedFrame.Annotations"].Contains(p)));
            Assert.Contains("GenericFilterView", shown["SelectedFrame.ViewFilters"]);
            Assert.Contains("GenericFilterControl", shown["SelectedFrame.DataFilters"]);
            var filterView = Load(folder + "Filter/GenericFilterView.xaml").Elements().Single();
            Assert.Equal("ViewModel", Regex.Match((string)filterView.Attribute("DataContext") ?? "", @"^\{Binding (\w+), ElementName=root\}$").Groups[1].Value);
            Assert.Empty(Unbound(filterView, Type("Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter.ViewFilterViewModel")));
            Assert.True(Paths(filterView).Count() > 2);
        }

        /// <summary>A compare frame's container has a button that runs its close command.</summary>
        [Fact]
        public void TheCompareFramesContainerHasAButtonThatClosesIt()
        {
            var style = Load("src/Evvovik/Presentation/MediaCompare/Themes/Generic.xaml").Elements(XName.Get("Style", Presentation))
                .Single(s => ((string)s.Attribute("TargetType")).EndsWith(":CompareItemContainer}"));
            var button = style.Descendants(XName.Get("ControlTemplate", Presentation)).Single().Descendants(XName.Get("Button", Presentation)).Single();
            Assert.Equal("{TemplateBinding CloseCommand}", (string)button.Attribute("Command"));
            Assert.NotNull(ExaminationViewsTests.Property(Type("Evvovik.Presentation.MediaCompare.CompareItemContainer"), "CloseCommand"));
        }

        /// <summary>
        /// Each desk's button in the open media control (its module's registration) gets its tool tips and hyphenated name
        /// under the registrar's parameters of those names, not shifted into the icon brush key.
        /// </summary>
        [Theory]
        [InlineData("Evvovik.Business.MediaCompare.MediaCompareModule", "Tooltip_EnabledViewInCompare", "Tooltip_DisabledViewInCompare", "FriendlyTypeNameWithHyphen")]
        [InlineData("Evvovik.Presentation.MediaDisplay.MediaDisplayModule", "ToolTip_EnabledViewInLightBox", "ToolTip_DisabledViewInLightBox", "LightDeskFriendlyTypeNameWithHyphen")]
        [InlineData("Evvovik.Presentation.Imaging3D.Imaging3DModule", "Tooltip_EnabledViewIn3DExamination", "Tooltip_DisabledViewIn3DExamination", "ExaminationDeskFriendlyTypeNameWithHyphen")]
        public void EachDesksOpenMediaButtonGetsItsToolTips(string module, string toolTip, string disabledToolTip, string nameWithHyphen)
        {
            var call = Type(module).Resolve().Methods.Where(m => m.HasBody).SelectMany(m => m.Body.Instructions)
                .Single(i => (i.Operand as MethodReference)?.Name == "RegisterWorkspaceInOpenMediaControl");
            var parameters = ((MethodReference)call.Operand).Parameters;
            var given = parameters.ToDictionary(p => p.Name, p => (ShellRegionTests.Producer(call, parameters.Count - 1 - p.Index).Operand as MethodReference)?.Name);
            Assert.Equal(new[] { toolTip, disabledToolTip, nameWithHyphen }.Select(name => "get_" + name),
                new[] { "toolTip", "disabledToolTip", "nameWithHyphen" }.Select(name => given.TryGetValue(name, out var getter) ? getter : null));
        }

        /// <summary>
        /// The light desk's open-media widget (Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget) shows VelnoLin.Presentation.Controls.OpenMedia.OpenMediaControl over its view model's phases: the control's style
        /// sets its tab templates to those that its theme holds under the control's keys (a phase by its name; its
        /// workspaces in the panel of its key, each by the workspace template: a button bound to the workspace's members),
        /// and the control opens the workspace whose button in the selected tab is clicked, before it reports the click.
        /// </summary>
        [Fact]
        public void TheOpenMediaControlOffersEachPhasesWorkspacesAndOpensTheClickedOne()
        {
            var widget = Load("src/Evvovik/Presentation/MediaDisplay/Widgets/OpenMediaWidget/OpenMediaWidgetView.xaml").Elements().Single();
            Assert.Equal("OpenMediaViewModel", Path((string)widget.Attribute("ViewModel")));
            Assert.Empty(Unbound(widget, Type("Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget.OpenMediaWidgetViewModel")));

            const string controls = "VelnoLin.Presentation.Controls.OpenMedia.";
            string Key(string value) => Regex.Match(value ?? "", @"OpenMediaControlResourceKeys\.(\w+)\}\}?$").Groups[1].Value;
            var dictionary = Load("src/VelnoLin/Presentation/Controls/Themes/Generic.xaml");
            var held = dictionary.Elements().Where(e => Key((string)e.Attribute(XName.Get("Key", Xaml))).Length > 0).ToDictionary(e => Key((string)e.Attribute(XName.Get("Key", Xaml))));
            Assert.Equal(Type(controls + "OpenMediaControlResourceKeys").Resolve().Fields.Select(f => f.Name).OrderBy(n => n), held.Keys.OrderBy(n => n));
            var style = dictionary.Elements(XName.Get("Style", Presentation)).Single(s => ((string)s.Attribute("TargetType")).EndsWith(":OpenMediaControl}"));
            var setters = style.Elements(XName.Get("Setter", Presentation)).ToDictionary(s => (string)s.Attribute("Property"), s => Key((string)s.Attribute("Value")));
            Assert.Equal(new[] { "TabHeaderTemplateKey", "TabContentTemplateKey" }, new[] { setters["TabHeaderTemplate"], setters["TabContentTemplate"] });

            Assert.NotEmpty(Paths(held["TabHeaderTemplateKey"]));
            Assert.Empty(Unbound(held["TabHeaderTemplateKey"], Type(controls + "OpenMediaPhaseViewModel")));
            var workspaces = held["TabContentTemplateKey"].Elements().Single();
            Assert.Equal("NewWorkspaces", Path((string)workspaces.Attribute("ItemsSource")));
            Assert.Equal(new[] { "TabContentPanelKey", "WorkspaceTemplateKey" }, new[] { Key((string)workspaces.Attribute("ItemsPanel")), Key((string)workspaces.Attribute("ItemTemplate")) });
            var workspace = Type(controls + "WorkspaceViewModel");
            var button = held["WorkspaceTemplateKey"].Elements().Single();
            Assert.Equal(new[] { "Button", "IsEnabled" }, new[] { button.Name.LocalName, Path((string)button.Attribute("IsEnabled")) });
            Assert.Empty(new[] { "Name", "IconResourceKey", "ToolTip", "DisabledToolTip" }.Except(button.DescendantsAndSelf().SelectMany(e => e.Attributes()).Select(a => Path(a.Value))));
            Assert.Empty(Unbound(held["WorkspaceTemplateKey"], workspace).Concat(Unbound(button.Descendants(XName.Get("Style", Presentation)).Single(), workspace)));

            var clicked = Type(controls + "OpenMediaControl").Resolve().Methods.Single(m => m.Name == "OnHandleButtonClicked").Body.Instructions
                .Select(i => i.Operand as MethodReference).Where(m => m != null).Select(m => m.DeclaringType.Name + "." + m.Name).ToList();
            Assert.InRange(clicked.IndexOf("WorkspaceViewModel.Open"), 0, clicked.IndexOf("UIElement.RaiseEvent"));
        }

        /// <summary>
        /// The layout manager (VelnoLin.Shell.Layout) calls OnRegistered, where a view takes the keyboard focus for its desk's commands, only
        /// on views that are IRegistrationAware: the light desk's and the 3D workspace's views are.
        /// </summary>
        [Fact]
        public void TheDesksViewsHearTheirRegistration()
        {
            Assert.All(new[] { "Evvovik.Presentation.MediaDisplay.LightDeskWorkspaceView", "Evvovik.Presentation.Imaging3D.Imaging3DWorkspaceView" },
                view => Assert.Contains(ExaminationViewsTests.Library.GetType(view).Interfaces,
                    i => i.FullName == "VelnoLin.Shell.Contracts.Layout.IRegistrationAware"));
        }

        /// <summary>
        /// The diagnosis panel (Evvovik.Presentation.Diagnosis) shows its text snippet buttons, and the finding chosen in its list is the view model's
        /// selection, which a double click restores and whose edits the view model saves; no binding of the panel writes
        /// back into a property of the view model that has no setter (WPF throws when such a binding starts), nor one of
        /// its cells into the finding's; a finding's delete button gets the panel's command, and the odontogram shows and
        /// takes the selected finding's teeth.
        /// </summary>
        [Fact]
        public void TheDiagnosisPanelShowsItsSnippetsAndTakesTheChosenFinding()
        {
            var view = Load("src/Evvovik/Presentation/Diagnosis/DiagnosisView.xaml");
            var viewModel = Type("Evvovik.Presentation.Diagnosis.DiagnosisViewModel");
            var snippets = view.Descendants(XName.Get("ItemsControl", Presentation)).Single();
            Assert.NotNull(Path((string)snippets.Attribute("ItemsSource")));
            Assert.Empty(Unbound(snippets, viewModel));
            var grid = view.Descendants(XName.Get("DataGrid", Presentation)).Single();
            Assert.Equal("SelectedItem", Path((string)grid.Attribute("SelectedItem")));
            Assert.NotNull(Property(viewModel, "SelectedItem").SetMethod);
            var twoWay = grid.Attributes().Concat(view.Descendants(XName.Get("ComboBox", Presentation)).Single().Attributes())
                .Where(a => a.Name.LocalName.StartsWith("Selected") || a.Value.Contains("Mode=TwoWay")).Select(a => Path(a.Value));
            Assert.Empty(twoWay.Where(p => Property(viewModel, p).SetMethod == null));

            // The cells show and edit a finding: no cell template binds what the finding lacks (but the marker's one-way
            // Finding.MatchesCurrentXFinding, which no finding model has: a binding error that leaves the marker shown), nor
            // writes back (a text box's text binds two-way unless told otherwise) into a property of it without a setter.
            var finding = Type("Evvovik.Presentation.Diagnosis.FindingViewModel");
            var cells = grid.Descendants(XName.Get("DataTemplate", Presentation)).ToList();
            Assert.Empty(cells.SelectMany(c => Unbound(c, finding)).Except(new[] { "Finding.MatchesCurrentXFinding" }));
            var edited = cells.SelectMany(c => c.Descendants(XName.Get("TextBox", Presentation))).Select(t => (string)t.Attribute("Text")).ToList();
            Assert.NotEmpty(edited);
            Assert.Empty(edited.Where(b => !Regex.IsMatch(b, @"Mode=One(Way|Time)\b")).Where(b => Property(finding, Path(b)).SetMethod == null));

            // The delete button takes the panel's command from the nearest ancestor of the type that it names: the panel is one.
            var delete = Regex.Match((string)cells.SelectMany(c => c.Descendants(XName.Get("Button", Presentation))).Single().Attribute("Command"),
                @"^\{Binding DataContext\.(\w+),\s*RelativeSource=\{RelativeSource FindAncestor,\s*AncestorType=(\w+)\}\}$");
            Assert.NotNull(Property(viewModel, delete.Groups[1].Value));
            var panel = new List<string>();
            for (TypeReference t = Type("Evvovik.Presentation.Diagnosis.DiagnosisView"); t != null; t = t.Scope == ExaminationViewsTests.Library ? t.Resolve().BaseType : null)
                panel.Add(t.FullName);
            Assert.Contains("System.Windows.Controls." + delete.Groups[2].Value, panel);

            // The odontogram's teeth are the selected finding's regions, whose change the finding stores.
            var regions = Path((string)Named(view, "Odontogram").Attribute("SelectedRegions"));
            Assert.StartsWith("SelectedItem.", regions);
            Assert.Equal(Property(Type("VelnoLin.Presentation.Controls.Odontogram.Odontogram"), "SelectedRegions").PropertyType.FullName,
                regions.Split('.').Aggregate(viewModel, (t, p) => Property(t, p)?.PropertyType)?.FullName);
        }

        /// <summary>
        /// The light desk's view model (which Mono cannot load: it holds WPF types) sets each member of a class type that
        /// its code reads and that only a constructor can set from what its constructor is handed, among them the elements
        /// that its synchronizer makes; it registers its two frame menus with the frame view model factory; the frames and
        /// placeholders that it has the container make are registered in the module beside it. That the container holds
        /// what its constructor takes is ClientContainerTests'.
        /// </summary>
        [Fact]
        public void TheLightDeskViewModelGetsWhatItReadsThroughItsConstructorAndRegistersItsFrameMenus()
        {
            var type = Type("Evvovik.Presentation.MediaDisplay.LightDeskWorkspaceViewModel").Resolve();
            var constructor = type.Methods.Single(m => m.IsConstructor && !m.IsStatic);
            var stored = constructor.Body.Instructions.Where(i => i.OpCode == OpCodes.Stfld).Select(i => ((FieldReference)i.Operand).Name).ToList();
            var read = ClientContainerTests.Calls(type, m => m.DeclaringType.Resolve() == type && m.Name.StartsWith("get_")).Select(i => ((MethodReference)i.Operand).Name.Substring(4));
            var unset = type.Properties.Where(p => p.SetMethod == null && !p.PropertyType.IsValueType && read.Contains(p.Name)
                    && type.Fields.Any(f => f.Name == $"<{p.Name}>k__BackingField") && !stored.Contains($"<{p.Name}>k__BackingField"))
                .Select(p => p.Name).ToList();
            Assert.Empty(unset);
            Assert.Contains("MediaWorkspaceElementViewModels", read);

            var registered = constructor.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldftn && i.Next.Next.Operand is MethodReference m && m.Name == "RegisterOnCreated")
                .Select(i => ((MethodReference)i.Operand).Name);
            Assert.Equal(new[] { "ConfigureFrameContextMenu", "ConfigureMoveMediaContextMenu" }, registered.OrderBy(n => n));

            var module = Type("Evvovik.Presentation.MediaDisplay.MediaDisplayModule").Resolve();
            var inModule = ClientContainerTests.Calls(module, m => m.Name == "Register" && m is GenericInstanceMethod)
                .SelectMany(i => ((GenericInstanceMethod)i.Operand).GenericArguments).Select(t => t.FullName).ToList();
            var made = constructor.Parameters.Select(p => p.ParameterType).OfType<GenericInstanceType>().Where(t => t.Name == "Func`1").Select(t => t.GenericArguments[0].FullName).ToList();
            Assert.Equal(2, made.Count);
            Assert.Empty(made.Except(inModule));
        }

        /// <summary>
        /// The light desk's list (the elements that its synchronizer makes) changes on the UI dispatcher that its view model
        /// takes, also for a frame added on DisplayMediaWorkflowStep's pool thread. The view model does not load under Mono
        /// (its base holds WPF types): its constructor is read for the synchronizer that it makes with that dispatcher and
        /// whose collection the list wraps, and a synchronizer so made runs with the test's thread as the UI dispatcher.
        /// </summary>
        [Fact]
        public void TheLightDesksListChangesOnItsDispatcher()
        {
            var constructor = Type("Evvovik.Presentation.MediaDisplay.LightDeskWorkspaceViewModel").Resolve().Methods.Single(m => m.IsConstructor && !m.IsStatic);
            var made = constructor.Body.Instructions.Single(i => i.OpCode == OpCodes.Newobj && ((MethodReference)i.Operand).DeclaringType.Name == "ObservableCollectionSynchronizer`2");
            var passed = made.Previous.Operand as ParameterDefinition ?? constructor.Parameters.ElementAtOrDefault(made.Previous.OpCode.Code - Code.Ldarg_1);
            Assert.Equal("IUIDispatcherContext", passed?.ParameterType.Name);
            var wrapped = constructor.Body.Instructions.Single(i => (i.Operand as FieldReference)?.Name == "<MediaWorkspaceElementViewModels>k__BackingField").Previous.Previous.Previous;
            Assert.Equal(((FieldReference)made.Next.Operand).Name, ((FieldReference)wrapped.Operand).Name);

            var ui = new ToolsExtensionsTests.TestThreadDispatcher();
            var synchronizer = new ObservableCollectionSynchronizer<string, string>(model => model.ToUpperInvariant(), null, ui);
            var threads = new List<Thread>();
            synchronizer.ObservableCollection.CollectionChanged += (sender, change) => threads.Add(Thread.CurrentThread);

            ui.RunUntil(Task.Run(() => synchronizer.Synchronize(new[] { "a", "b" })));

            Assert.Equal(new[] { "A", "B" }, synchronizer.ObservableCollection);
            Assert.Equal(new[] { Thread.CurrentThread, Thread.CurrentThread }, threads);
        }

        internal static XElement Load(string file) => XDocument.Load(System.IO.Path.Combine(ThemeDictionaryTests.Root, file)).Root;

        internal static XElement Named(XElement root, string name) => root.DescendantsAndSelf().Single(e => (string)e.Attribute(XName.Get("Name", Xaml)) == name);

        private static TypeReference Type(string fullName) => ExaminationViewsTests.Library.GetType(fullName);

        /// <summary>The path of a binding to the DataContext ({Binding Path, ...}); null for another source or none.</summary>
        internal static string Path(string value)
        {
            var binding = Regex.Match(value ?? "", @"^\{Binding (?:Path=)?([\w.]+)(,.*)?\}$");
            return binding.Success && !Regex.IsMatch(binding.Groups[2].Value, "RelativeSource|ElementName|Source=") ? binding.Groups[1].Value : null;
        }

        /// <summary>The paths bound in a scope (a view, template or style) whose DataContext is the scope's, not a nested one's.</summary>
        private static IEnumerable<string> Paths(XElement scope) =>
            scope.DescendantsAndSelf().Where(e => !e.Ancestors().TakeWhile(a => a != scope).Any(a => Scopes.Contains(a.Name.LocalName)))
                .SelectMany(e => e.Attributes()).Select(a => Path(a.Value)).Where(p => p != null);

        /// <summary>The paths bound in a scope that its DataContext's type lacks.</summary>
        internal static IEnumerable<string> Unbound(XElement scope, TypeReference type) =>
            Paths(scope).Where(p => p.Split('.').Aggregate(type, (t, name) => t == null ? null : Property(t, name)?.PropertyType) == null).ToList();

        /// <summary>A property of a type, its base types or (for an interface) the interfaces that it extends.</summary>
        internal static PropertyDefinition Property(TypeReference type, string name) => ExaminationViewsTests.Property(type, name)
            ?? (type.Scope == ExaminationViewsTests.Library ? type.Resolve() : null)?.Interfaces.Select(i => Property(i, name)).FirstOrDefault(p => p != null);
    }
}
