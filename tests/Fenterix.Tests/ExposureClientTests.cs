using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The exposure's client side. The settings manager, the settings adapter and the tools area's registrar
    /// hold WPF types (Mono does not even load the settings manager, whose icon overload takes an ImageSource), so the
    /// module stages that reach them are read from the library, and the views from their XAML.
    /// </summary>
    public class ExposureClientTests
    {
        private static readonly string[] Stages = { "OnPreInitialization", "OnInitialization", "OnPostInitialization", "OnStartUp" };

        /// <summary>
        /// In the client's module catalog (either role), stage by stage as the modules run: the exposure's settings
        /// section is created in a stage before the one in which the import module resolves its controller (whose
        /// configuration model asks for the section), and the viewset settings page and the template editor are
        /// registered in the exposure module's post-initialization.
        /// </summary>
        [Theory]
        [InlineData(ModuleExecutionContext.Client)]
        [InlineData(ModuleExecutionContext.Standalone)]
        public void TheExposureSectionIsCreatedBeforeTheImportAsksForItAndTheViewsetPagesAreRegistered(ModuleExecutionContext context)
        {
            var modules = ClientContainerTests.ClientModules(context).Select(module => ExaminationViewsTests.Library.GetType(module.ModuleType.Split(',')[0])).ToList();

            // The first stage in which a module's code makes a call that matches.
            int Stage(Func<Instruction, bool> call) => Array.FindIndex(Stages, stage => modules
                .SelectMany(module => module.Methods.Where(method => method.Name == stage && method.HasBody))
                .SelectMany(method => method.Body.Instructions).Any(i => i.Operand is MethodReference && call(i)));

            var created = Stage(i => ((MethodReference)i.Operand).Name == "CreateSection" && Arguments(i).Contains("UiWorkspaceSelect_Exposure"));
            var asked = Stage(i => i.Operand is GenericInstanceMethod resolve && resolve.Name == "Resolve" && resolve.GenericArguments[0].FullName == "Evvovik.ImportModule.ImportController");
            Assert.InRange(created, 0, asked - 1);
            Assert.Equal(2, Stage(i => ((MethodReference)i.Operand).FullName.EndsWith("SettingsAdapter::RegisterConfigurationSettings()")));
            Assert.Equal(2, Stage(i => ((MethodReference)i.Operand).FullName.EndsWith("ViewsetEditorAdapter::RegisterTemplateEditor()")));
        }

        /// <summary>
        /// The exposure's device selection lists the devices, each a button on the acquire command, and the orders, each
        /// with its media type and age, the new-order and continuing entries by their names; the viewset view shows its items through the item view, placed as the
        /// item view models say; Evvovik.Api.AppServices.CommonClientModule's network device settings list the devices with their settings command; Evvovik.Api.AppServices.V5.Internal.ClientModule's
        /// browser host shows its loading view as CommonClientModule's.
        /// Each binds nothing that its view model lacks.
        /// </summary>
        [Fact]
        public void TheExposureAndDeviceViewsBindTheirViewModels()
        {
            var failures = new List<string>();
            failures.AddRange(Unbound("src/Evvovik/Exposure/Client/Views/ExposureView.xaml", "Evvovik.Exposure.Client.ViewModels.ExposureViewModel",
                "VelnoLin.Business.DeviceManagement.Contracts.IDeviceModel|Evvovik.Exposure.Client.OrderSource.AmbientOrderSource", "Devices", "AcquireCommand", "Orders", "SelectedOrder", "IsSelectedOrderChangeable", "MediaTypeName", "DeltaTime"));
            failures.AddRange(Unbound("src/Evvovik/Exposure/Common/Viewsets/ViewsetView.xaml", "Evvovik.Exposure.Common.Viewsets.Interfaces.IRenderingViewModel",
                "Evvovik.Exposure.Common.Viewsets.Interfaces.IRenderingItemViewModel", "ViewsetItems", "VisualSize", "VisualFrame", "ZIndex"));
            failures.AddRange(Unbound("src/Evvovik/Api/AppServices/Common/Views/CommonNetworkDeviceSettingsView.xaml", "Evvovik.Api.AppServices.CommonClientModule.Views.CommonNetworkDeviceViewModel",
                "Evvovik.Api.AppServices.CommonTypes.NetworkDeviceSettings", "Devices", "ShowUrl", "DisplayName", "IconUri"));
            Assert.Empty(failures);
            // Each order source that the order box lists (the new-order entry first) has its template, none its class name or
            // nothing; the entries named by Evvovik.Exposure.Resources read their names.
            var templates = LightDeskViewsTests.Load("src/Evvovik/Exposure/Client/Views/ExposureView.xaml").Descendants(XName.Get("DataTemplate", Presentation)).Where(t => t.Attribute("DataType") != null).ToList();
            Assert.Empty(ExaminationViewsTests.Library.Types.Where(t => !t.IsAbstract && t.Interfaces.Any(i => i.Name == "IScheduledOrderSource")).Select(t => t.FullName).Except(templates.Select(ExaminationViewsTests.DataType)));
            foreach (var name in templates.Elements().Select(e => Regex.Match((string)e.Attribute("Text") ?? "", @"^\{x:Static resources:Resources\.(\w+)\}$")).Where(m => m.Success))
                Assert.NotEmpty((string)typeof(Evvovik.Exposure.Resources.Properties.Resources).GetProperty(name.Groups[1].Value).GetValue(null));

            Assert.Single(LightDeskViewsTests.Load("src/Evvovik/Exposure/Common/Viewsets/ViewsetView.xaml").Descendants(XName.Get("DataTemplate", Presentation)).Elements(), e => e.Name.LocalName == "ViewsetItemView");
            string Loading(string view) => (string)LightDeskViewsTests.Load(view).Descendants().Single(e => e.Name.LocalName == "LoadingView").Attribute("Visibility");
            Assert.Equal(Loading("src/Evvovik/Api/AppServices/CommonClientModule/WebView/BrowserHostControl.xaml"), Loading("src/Evvovik/Api/AppServices/V5/Internal/ClientModule/WebView/BrowserHostControl.xaml"));
        }

        /// <summary>
        /// The viewset template editor, its views and the viewset settings page: each string that the exposure's
        /// client reads from Evvovik.Exposure.Resources, in its code or in its views, has its text, and the new template's name and
        /// the delete question take the template's number and name.
        /// </summary>
        [Fact]
        public void TheStringsThatTheExposureClientReadsHaveTheirTexts()
        {
            var resources = typeof(Evvovik.Exposure.Resources.Properties.Resources);
            var read = ExaminationViewsTests.Library.GetTypes().Where(t => t.FullName.StartsWith("Evvovik.Exposure.Client.")).SelectMany(t => t.Methods)
                .Where(m => m.HasBody).SelectMany(m => m.Body.Instructions).Select(i => i.Operand as MethodReference)
                .Where(m => m != null && m.DeclaringType.FullName == resources.FullName && m.Name.StartsWith("get_") && m.ReturnType.FullName == "System.String")
                .Select(m => m.Name.Substring(4))
                .Concat(Directory.GetFiles(Path.Combine(ThemeDictionaryTests.Root, "src/Evvovik/Exposure/Client"), "*.xaml", SearchOption.AllDirectories)
                    .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"\{x:Static resources:Resources\.(\w+)\}").Cast<Match>().Select(m => m.Groups[1].Value)))
                .Distinct().ToList();

            Assert.Contains("ViewsetTemplateEditorTextNew", read);
            Assert.Empty(read.Where(name => string.IsNullOrEmpty((string)resources.GetProperty(name).GetValue(null))));
            Assert.Contains("7", string.Format(Evvovik.Exposure.Resources.Properties.Resources.ViewsetTemplateEditorDefaultNameFormat, 7));
            Assert.Contains("Bitewing", string.Format(Evvovik.Exposure.Resources.Properties.Resources.ViewsetTemplateEditorDeleteTemplateMessageFormat, "Bitewing"));
        }

        /// <summary>
        /// The exposure's device buttons are enabled as the view model's ShouldBeEnabled says for their device:
        /// each button runs the acquire command with its device, whose can-execute asks ShouldBeEnabled.
        /// </summary>
        [Fact]
        public void TheDeviceButtonsAreEnabledAsShouldBeEnabledSays()
        {
            var button = LightDeskViewsTests.Load("src/Evvovik/Exposure/Client/Views/ExposureView.xaml").Descendants(XName.Get("Button", Presentation)).Single();
            Assert.StartsWith("{Binding DataContext.AcquireCommand,", (string)button.Attribute("Command"));
            Assert.Equal("{Binding}", (string)button.Attribute("CommandParameter"));

            var viewModel = ExaminationViewsTests.Library.GetType("Evvovik.Exposure.Client.ViewModels.ExposureViewModel");
            var command = viewModel.Methods.Single(m => m.IsConstructor && !m.IsStatic).Body.Instructions.Single(i => i.OpCode == OpCodes.Stfld && ((FieldReference)i.Operand).Name.Contains("AcquireCommand")).Previous;
            var constructor = (MethodReference)command.Operand;
            Assert.Equal(("VelnoLin.Presentation.Common.Commands.FenterixUICommand", 2), (constructor.DeclaringType.FullName, constructor.Parameters.Count));
            var canExecute = (MethodReference)command.Previous.Previous.Operand;
            Assert.Equal("System.Boolean", canExecute.ReturnType.FullName);
            Assert.Contains(canExecute.Resolve().Body.Instructions, i => i.Operand is MethodReference call && call.Name == "ShouldBeEnabled" && call.DeclaringType.FullName == viewModel.FullName);
        }

        /// <summary>
        /// The viewset template editor's New, then Done: Done (EditViewModel.OnAccept) takes a created template only where
        /// no template of the editor's list carries its name, so the created template joins the list once Done accepted
        /// it (the return from the creation), not at New.
        /// </summary>
        [Fact]
        public void ANewTemplateJoinsTheEditorsListOnceDoneAcceptsIt()
        {
            IEnumerable<MethodReference> Calls(string type, string method) => ExaminationViewsTests.Library.GetType("Evvovik.Exposure.Client.Viewsets.Editor.ViewModels." + type)
                .Methods.Single(m => m.Name == method).Body.Instructions.Select(i => i.Operand).OfType<MethodReference>();
            bool AddsTemplate(MethodReference call) => call.Name == "Add" && call.DeclaringType.Name == "Collection`1";

            Assert.Contains(Calls("EditViewModel", "OnAccept"), call => call.Name == "GetNameDuplicates");
            Assert.DoesNotContain(Calls("AdministrationViewModel", "OnNew"), AddsTemplate);
            Assert.Contains(Calls("AdministrationViewModel", "HandleModeChanged"), AddsTemplate);
        }

        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// What a view binds that its view model (or, in a data template or an item style, the item's, one of the item
        /// types separated by '|'; through the view's DataContext, the view model's) lacks, and the expected properties
        /// that it does not bind.
        /// </summary>
        private static IEnumerable<string> Unbound(string path, string viewModelName, string itemName, params string[] expected)
        {
            var viewModel = ExaminationViewsTests.Library.GetType(viewModelName);
            var items = itemName.Split('|').Select(type => ExaminationViewsTests.Library.GetType(type)).ToList();
            var bound = new List<string>();
            foreach (var attribute in LightDeskViewsTests.Load(path).Descendants().SelectMany(e => e.Attributes()))
            {
                var binding = Regex.Match(attribute.Value, @"^\{Binding(?: Path=)? ?([\w.]*)");
                if (!binding.Success || binding.Groups[1].Value.Length == 0)
                    continue;
                var property = binding.Groups[1].Value.Split('.');
                var inItem = attribute.Parent.AncestorsAndSelf().Any(e => e.Name.LocalName == "DataTemplate" || e.Name.LocalName == "Style") && property[0] != "DataContext";
                var name = property[0] == "DataContext" ? property[1] : property[0];
                bound.Add(name);
                var owner = inItem ? items.FirstOrDefault(i => ExaminationViewsTests.Property(i, name) != null) ?? items[0] : viewModel;
                if (ExaminationViewsTests.Property(owner, name) == null)
                    yield return $"{Path.GetFileName(path)} binds {name}, which {owner.Name} lacks";
            }

            foreach (var missing in expected.Except(bound))
                yield return $"{Path.GetFileName(path)} does not bind {missing}";
        }

        /// <summary>The strings that the instructions just before a call load.</summary>
        private static IEnumerable<string> Arguments(Instruction call)
        {
            for (var (i, n) = (call.Previous, 0); i != null && n < 16; i = i.Previous, n++)
            {
                if (i.OpCode == OpCodes.Ldstr)
                    yield return (string)i.Operand;
            }
        }
    }
}
