using System.Linq;
using System.Xml.Linq;
using Evvovik.VolumeAdjustment.Resources.Properties;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The desks' frames: the light desk's frame and placeholder buttons and a placeholder's resume, the frame
    /// menus' toggle items, the compare and 3D desks' mark of the current frame, the volume adjustment's labels. WPF does
    /// not load under Mono: the views are read as XML against their view models (Cecil), as LightDeskViewsTests does.
    /// </summary>
    public class DeskFrameViewsTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string LightDesk = "Evvovik.Presentation.MediaDisplay.";

        private static Mono.Cecil.TypeReference Type(string fullName) => ExaminationViewsTests.Library.GetType(fullName);

        private static XElement Template(XElement view, string dataType) =>
            view.Descendants(XName.Get("DataTemplate", Presentation)).Single(t => ExaminationViewsTests.DataType(t) == LightDesk + dataType);

        /// <summary>The routed commands of LightDeskCommands that a template's buttons raise (set or styled).</summary>
        private static string[] Raised(XElement template) =>
            template.Descendants().Where(e => e.Name.LocalName == "Button").SelectMany(b => b.Attributes("Command")
                    .Concat(b.Descendants(XName.Get("Setter", Presentation)).Where(s => (string)s.Attribute("Property") == "Command").Attributes("Value")))
                .Select(a => a.Value.Replace("{x:Static local:LightDeskCommands.", "").TrimEnd('}')).OrderBy(c => c).ToArray();

        /// <summary>
        /// A light desk frame's buttons close, maximize and restore it, a placeholder's closes it: each routed command of
        /// LightDeskCommands that they raise reaches, through a FenterixCommandBinding (which hands the clicked element's
        /// DataContext on), the light desk view model's command for one element, read from the named list's DataContext.
        /// </summary>
        [Fact]
        public void ALightDeskFrameClosesMaximizesAndRestoresFromItsButtons()
        {
            var view = LightDeskViewsTests.Load("src/Evvovik/Presentation/MediaDisplay/LightDeskWorkspaceView.xaml");
            Assert.Equal(new[] { "FrameCloseCommand", "FrameMaximizeCommand", "FrameRestoreNormalCommand" }, Raised(Template(view, "LightDeskMediaFrameViewModel")));
            Assert.Equal(new[] { "FrameCloseCommand" }, Raised(Template(view, "PlaceholderViewModel")));

            var bindings = view.Descendants().Where(e => e.Name.LocalName == "FenterixCommandBinding").ToDictionary(
                b => ((string)b.Attribute("Command")).Replace("{x:Static local:LightDeskCommands.", "").TrimEnd('}'), b => (string)b.Attribute("TargetCommandBinding"));
            Assert.Equal(new[] { "FrameCloseCommand", "FrameMaximizeCommand", "FrameRestoreNormalCommand" }, bindings.Keys.OrderBy(k => k));
            var commands = Type(LightDesk + "LightDeskCommands").Resolve();
            var viewModel = Type(LightDesk + "LightDeskWorkspaceViewModel");
            var targets = bindings.ToDictionary(b => b.Key, b => System.Text.RegularExpressions.Regex.Match(b.Value, @"^\{Binding DataContext\.(\w+), Source=\{x:Reference (\w+)\}\}$"));
            Assert.All(targets, t =>
            {
                Assert.Contains(commands.Fields, f => f.Name == t.Key && f.IsStatic);
                Assert.True(t.Value.Success, t.Value.Value);
                Assert.NotNull(LightDeskViewsTests.Property(viewModel, t.Value.Groups[1].Value));
                Assert.NotNull(LightDeskViewsTests.Named(view, t.Value.Groups[2].Value));
            });
            Assert.Equal(new[] { "MaximizedFrameDemaximizeCommand", "SpecificFrameCloseCommand", "SpecificFrameMaximizeCommand" },
                targets.Values.Select(t => t.Groups[1].Value).OrderBy(n => n));
        }

        /// <summary>
        /// A placeholder of a paused viewset resumes it on a double click; entering it runs the command that sets the cursor
        /// that it shows.
        /// </summary>
        [Fact]
        public void AViewsetPlaceholderResumesOnADoubleClick()
        {
            var placeholder = Template(LightDeskViewsTests.Load("src/Evvovik/Presentation/MediaDisplay/LightDeskWorkspaceView.xaml"), "PlaceholderViewModel");
            var viewModel = Type(LightDesk + "PlaceholderViewModel");
            var doubleClick = placeholder.Descendants(XName.Get("MouseBinding", Presentation)).Single();
            Assert.Equal("LeftDoubleClick", (string)doubleClick.Attribute("MouseAction"));
            Assert.Equal("ResumeViewsetCommand", LightDeskViewsTests.Path((string)doubleClick.Attribute("Command")));
            var entered = placeholder.Descendants().Single(e => e.Name.LocalName == "EventTrigger");
            Assert.Equal("MouseEnter", (string)entered.Attribute("EventName"));
            Assert.Equal("SetCursorAndToolbarCommand", LightDeskViewsTests.Path((string)entered.Elements().Single(e => e.Name.LocalName == "InvokeCommandAction").Attribute("Command")));
            Assert.Equal("CursorSign", LightDeskViewsTests.Path((string)placeholder.Descendants().First().Attribute("Cursor")));
            Assert.Empty(LightDeskViewsTests.Unbound(placeholder, viewModel));
        }

        /// <summary>
        /// A checked toggle item of a frame menu shows its checked text, and opening the menu (which refreshes its config)
        /// tells its items' check state anew.
        /// </summary>
        [Fact]
        public void ACheckedToggleItemShowsItsCheckedTextAndStateWhenTheMenuOpens()
        {
            var itemStyle = LightDeskViewsTests.Load("src/VelnoLin/Presentation/Scenes3D/Themes/Generic.xaml").Descendants(XName.Get("ContextMenu.ItemContainerStyle", Presentation)).Single();
            var checkedTrigger = itemStyle.Descendants(XName.Get("DataTrigger", Presentation)).Single(t => LightDeskViewsTests.Path((string)t.Attribute("Binding")) == "IsChecked");
            Assert.Equal("True", (string)checkedTrigger.Attribute("Value"));
            Assert.Equal("Header=CheckedStateText", string.Join(",", checkedTrigger.Elements().Select(s => $"{(string)s.Attribute("Property")}={LightDeskViewsTests.Path((string)s.Attribute("Value"))}")));

            // ContextMenuItem holds WPF brushes, so Mono cannot load it: its code is read. Each toggle item's constructor gives
            // its checked text to CheckedStateText, which the style shows; opening refreshes each shown item's check state.
            var toggle = Type("VelnoLin.Presentation.Common.Contracts.ContextMenu.ContextMenuToggleItem").Resolve();
            Assert.All(toggle.Methods.Where(m => m.IsConstructor && !m.IsStatic), constructor =>
                Assert.Contains(constructor.Body.Instructions, i => (i.Operand as Mono.Cecil.MethodReference)?.Name == "set_CheckedStateText"));
            var refresh = Type("VelnoLin.Presentation.Common.Contracts.ContextMenu.ContextMenuConfig").Resolve().Methods.Single(m => m.Name == "RefreshItems");
            Assert.Contains(refresh.Body.Instructions, i => (i.Operand as Mono.Cecil.MethodReference)?.Name == "TriggerUpdate");
            // The separator shown between categories has no command, so TriggerUpdate would throw on it: it is passed by.
            Assert.Contains(refresh.Body.Instructions, i => (i.Operand as Mono.Cecil.MethodReference)?.Name == "get_IsSeparator");
            var triggerUpdate = Type("VelnoLin.Presentation.Common.Contracts.ContextMenu.ContextMenuItem").Resolve().Methods.Single(m => m.Name == "TriggerUpdate");
            Assert.Contains(triggerUpdate.Body.Instructions, i => (i.Operand as string) == "IsChecked");
        }

        /// <summary>
        /// The compare desk's frame container marks the frame that is the desk's current one and shows the frame's title;
        /// the 3D desk's frame style marks the layout's current frame by its border.
        /// </summary>
        [Fact]
        public void TheCompareAnd3DDesksMarkTheirCurrentFrame()
        {
            var compare = LightDeskViewsTests.Load("src/Evvovik/Presentation/MediaCompare/Themes/Generic.xaml");
            var imaging = LightDeskViewsTests.Load("src/Evvovik/Presentation/Imaging3D/Resources/ModuleResourceDictionary.xaml");
            foreach (var (dictionary, converter, viewModel) in new[]
            {
                (compare, "DataEqualityToVisibilityConverter", "Evvovik.Presentation.MediaCompare.MediaCompareViewModel"),
                (imaging, "SelectedMediaFrameToBrushConverter", "Evvovik.Presentation.Imaging3D.Contracts.IImaging3DLayoutViewModel"),
            })
            {
                var key = dictionary.Elements().Single(e => e.Name.LocalName == converter).Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")).Value;
                var mark = dictionary.Descendants(XName.Get("MultiBinding", Presentation)).Single(m => (string)m.Attribute("Converter") == $"{{StaticResource {key}}}");
                var compared = mark.Elements(XName.Get("Binding", Presentation)).Select(b => $"{(string)b.Attribute("Path")} {(string)b.Attribute("RelativeSource")}").ToArray();
                Assert.Equal(new[] { "Content {RelativeSource TemplatedParent}", "CurrentMediaFrame " }, compared);
                Assert.NotNull(LightDeskViewsTests.Property(Type(viewModel), "CurrentMediaFrame"));
                Assert.Contains(mark.Ancestors(), a => a.Name.LocalName == "ControlTemplate");
            }
            Assert.Contains(compare.Descendants(XName.Get("TextBlock", Presentation)), t => (string)t.Attribute("Text") == "{Binding Content.Title, RelativeSource={RelativeSource TemplatedParent}}");
        }

        /// <summary>The volume adjustment's two tabs and its grid switch show their labels, which load from Evvovik.VolumeAdjustment.Resources.</summary>
        [Fact]
        public void TheVolumeAdjustmentsTabsAndGridSwitchAreLabelled()
        {
            var screen = LightDeskViewsTests.Load("src/Evvovik/Presentation/VolumeAdjustment/VolumeAdjustmentScreenView.xaml");
            Assert.Equal(new[] { "{x:Static resources:Resources.TiltHeadEditor_TabHeader}", "{x:Static resources:Resources.PanRegionEditor_TabHeader}" },
                screen.Descendants(XName.Get("TabItem", Presentation)).Select(t => (string)t.Attribute("Header")));
            var gridSwitch = LightDeskViewsTests.Named(LightDeskViewsTests.Load("src/Evvovik/Presentation/VolumeAdjustment/VolumeAdjustmentToolbarView.xaml"), "GridSwitch");
            Assert.Equal(new[] { "{x:Static resources:Resources.GridSwitchOff}", "{x:Static resources:Resources.GridSwitchOn}" },
                gridSwitch.Descendants(XName.Get("Setter", Presentation)).Where(s => (string)s.Attribute("Property") == "Content").Select(s => (string)s.Attribute("Value")));
            Assert.Equal(new[] { "Tilt Head Position", "Panorama", "Grid Off", "Grid On" },
                new[] { Resources.TiltHeadEditor_TabHeader, Resources.PanRegionEditor_TabHeader, Resources.GridSwitchOff, Resources.GridSwitchOn });
        }
    }
}
