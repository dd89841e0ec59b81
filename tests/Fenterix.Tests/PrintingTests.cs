using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Evvovik.Business.Reporting;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Client;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Common.Registration;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// Printing from the light desk: the print button's menu (Evvovik.Presentation.Reporting) and the change frame type button's (Evvovik.Presentation.MediaDisplay), the print
    /// preview's renderer of a frame and the ticket that the print service prints with. WPF and System.Printing do not
    /// load under Mono: the dictionaries are read as XML, the code with Cecil.
    /// </summary>
    public class PrintingTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly ModuleDefinition Library = ExaminationViewsTests.Library;

        /// <summary>
        /// The views that the modules' widget view factories create get their style in the module's dictionary: a menu
        /// of their own (a resource that is not shared) over their view model's items, each by its text and command. The
        /// print view opens it on a click; the frame type view by Evvovik.Presentation.MediaDisplay.Widgets.ContextMenuOnLeftClickProperties.
        /// </summary>
        [Theory]
        [InlineData("Evvovik.Presentation.Reporting.Module", "Evvovik.Presentation.Reporting.Widgets.PrintWidgetView", "Evvovik.Presentation.Reporting.PrintWidgetViewModel`1", null)]
        [InlineData("Evvovik.Presentation.MediaDisplay.MediaDisplayModule", "Evvovik.Presentation.MediaDisplay.Widgets.ChangeMediaFrameTypeWidgetView",
            "Evvovik.Presentation.MediaDisplay.Widgets.ChangeMediaFrameTypeWidgetViewModel", "ContextMenuOnLeftClickProperties.Activate")]
        public void TheWidgetViewsGetAMenuOverTheirViewModelsItemsFromTheirStyles(string module, string view, string viewModel, string opensOnLeftClick)
        {
            var dictionary = ExaminationViewsTests.ModuleDictionary(module);
            var style = dictionary.Elements(XName.Get("Style", Presentation)).SingleOrDefault(s => ExaminationViewsTests.TypeNamed(s, "TargetType") == view);
            Assert.NotNull(style);
            var setters = style.Elements(XName.Get("Setter", Presentation)).ToDictionary(s => (string)s.Attribute("Property"), s => (string)s.Attribute("Value"));
            var key = Regex.Match(setters["ContextMenu"], @"^\{DynamicResource (\w+)\}$").Groups[1].Value;
            var menu = dictionary.Elements(XName.Get("ContextMenu", Presentation)).Single(m => (string)m.Attribute(Xaml + "Key") == key);
            Assert.Equal("False", (string)menu.Attribute(Xaml + "Shared"));

            var items = (GenericInstanceType)LightDeskViewsTests.Property(Library.GetType(viewModel), MenuBarTests.Bound(menu, "ItemsSource")).PropertyType;
            Assert.Equal("VelnoLin.Presentation.Common.Contracts.ContextMenu.ContextMenuItem", items.GenericArguments.Single().FullName);
            var item = menu.Descendants(XName.Get("Setter", Presentation)).ToDictionary(s => (string)s.Attribute("Property"), s => MenuBarTests.Bound(s, "Value"));
            Assert.Equal(new[] { "Text", "Command" }, new[] { item["Header"], item["Command"] });
            if (opensOnLeftClick != null)
            {
                Assert.Equal("True", setters.Single(s => s.Key.EndsWith(":" + opensOnLeftClick)).Value);
            }
        }

        /// <summary>
        /// The report builders of the print preview (Evvovik.Business.Reporting) ask the client's render services (IMediaFrameModelRenderService
        /// over the RenderService that VelnoLin.Common.Registration registers) for a frame's IMediaFrameModelRenderer: a configuration of the client registers with
        /// the render service a factory whose renderer of a frame is one, and which gets the fields that it reads through
        /// its constructor.
        /// </summary>
        [Fact]
        public void ThePrintPreviewGetsARendererForAFrameFromTheClientsRenderServices()
        {
            var factories = ClientMappings.GetMappings(RestRole.Standalone, new string[0]).Select(c => Library.GetType(c.GetType().FullName))
                .SelectMany(c => ClientContainerTests.Calls(c, m => m.Name == "RegisterRendererFactory"))
                .Select(call => ((GenericInstanceMethod)call.Previous.Operand).GenericArguments.Single().Resolve());
            var renderer = factories.SelectMany(ClientContainerTests.BaseTypes).Select(t => t.BaseType).OfType<GenericInstanceType>()
                .Single(t => t.Name == "TypeBasedRendererFactory`2" && t.GenericArguments[0].Name == "IMediaFrameModel").GenericArguments[1].Resolve();
            Assert.Contains(renderer.Interfaces, i => i.FullName == "VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering.IMediaFrameModelRenderer");
            var stored = renderer.Methods.Where(m => m.IsConstructor).SelectMany(m => m.Body.Instructions).Where(i => i.OpCode == OpCodes.Stfld).Select(i => ((FieldReference)i.Operand).Name);
            Assert.Empty(renderer.Fields.Where(f => f.IsInitOnly && !f.IsStatic).Select(f => f.Name).Except(stored));
        }

        /// <summary>
        /// Each renderer that the preview's report builders (Evvovik.Business.Reporting) ask for has a frame view of its own (scene, render device)
        /// that only its disposal cleans up (VelnoLin.Presentation.Scenes3D.Rendering.MediaFrameModelRenderer), which belongs to the image provider that it
        /// renders for. A builder keeps the image providers of its last report (the single image's, the workspace's report
        /// items') and disposes them when it builds again and when it is disposed; the preview's model disposes its builder
        /// when the preview closes (CleanupState). Nothing let them go. Read with Cecil.
        /// </summary>
        [Fact]
        public void ThePrintPreviewLetsGoTheRenderersOfItsReportWhenItRebuildsOrCloses()
        {
            var builders = Library.Types.Where(t => !t.IsAbstract && t.Interfaces.Any(i => i.Name == "IReportBuilderInternal`1")
                && ClientContainerTests.Calls(t, m => m.Name == "TryGetRenderer").Any()).ToList();
            Assert.Equal(new[] { "MediaFrameSingleImageReportBuilder", "MediaWorkspaceReportBuilder" }, builders.Select(b => b.Name).OrderBy(n => n));
            Assert.All(builders, builder =>
            {
                Assert.Contains(builder.Interfaces, i => i.FullName == "System.IDisposable");
                var dispose = builder.Methods.Single(m => m.Name == "Dispose" && !m.HasParameters);
                var build = builder.Methods.Single(m => m.Name == "BuildReport").Body.Instructions;
                Assert.Contains(build, i => Called(i) == "Dispose" && ((MethodReference)i.Operand).DeclaringType.FullName == builder.FullName);
                var kept = build.Where(i => i.OpCode == OpCodes.Stfld).Select(i => ((FieldReference)i.Operand).Name).ToList();
                Assert.Contains(dispose.Body.Instructions, i => i.OpCode == OpCodes.Ldfld && kept.Contains(((FieldReference)i.Operand).Name));
                var disposed = ClientContainerTests.Calls(builder, m => m.Name == "Dispose" && m.DeclaringType.FullName != builder.FullName).ToList();
                Assert.NotEmpty(disposed);
                Assert.All(disposed, call => Assert.Equal("ImageProvider", ((MethodReference)call.Operand).DeclaringType.Name));
            });

            var cleanup = Library.GetType("Evvovik.Business.Reporting.PrintMediaModel").Methods.Single(m => m.Name == "CleanupState").Body.Instructions.ToList();
            var released = cleanup.FindIndex(i => Called(i) == "Dispose" && ((MethodReference)i.Operand).DeclaringType.FullName == "System.IDisposable");
            Assert.InRange(cleanup.FindIndex(i => Called(i) == "get_Builder"), 0, released);
            Assert.InRange(released, 0, cleanup.FindIndex(i => i.OpCode == OpCodes.Stfld && ((FieldReference)i.Operand).Name == "_currentPreviewPrintWorkflowResult"));
        }

        /// <summary>
        /// Printing from the preview (Evvovik.Business.Reporting.PrintMediaModel) sets the report's orientation on the printer, then has the print
        /// service print with the printer's final ticket, which only FinalizePrintTicketForPrinting sets: setting the
        /// orientation finalizes the ticket with it, whether or not the printer's orientation changes.
        /// </summary>
        [Fact]
        public void ThePrintTicketHandedToThePrintServiceCarriesTheChosenOrientation()
        {
            var preview = Library.GetType("Evvovik.Business.Reporting.PrintMediaModel");
            var printing = preview.NestedTypes.Append(preview).SelectMany(t => t.Methods).Where(m => m.HasBody)
                .Select(m => m.Body.Instructions.Select(Called).ToList()).Single(calls => calls.Contains("Print"));
            Assert.InRange(printing.IndexOf("TrySetPageOrientationOnCurrentPrintTicket"), 0, printing.IndexOf("Print"));
            var print = Library.GetType("VelnoLin.Presentation.Printing.PrintService").Methods.Single(m => m.Name == "Print" && m.IsStatic);
            Assert.Contains(print.Body.Instructions, i => Called(i) == "get_FinalPrintTicket");

            var printer = Library.GetType("VelnoLin.Presentation.Printing.Printer");
            Assert.Equal(new[] { "FinalizePrintTicketForPrinting" }, printer.Methods.Where(m => m.HasBody && m.Body.Instructions.Any(i => Called(i) == "set_FinalPrintTicket")).Select(m => m.Name));
            var code = printer.Methods.Single(m => m.Name == "TrySetPageOrientationOnCurrentPrintTicket").Body.Instructions;
            var finalize = code.SingleOrDefault(i => Called(i) == "FinalizePrintTicketForPrinting");
            Assert.Equal(OpCodes.Ldarg_1, finalize?.Previous.OpCode);
            Assert.DoesNotContain(code.TakeWhile(i => i != finalize), i => i.OpCode.FlowControl == FlowControl.Branch || i.OpCode.FlowControl == FlowControl.Cond_Branch || i.OpCode.FlowControl == FlowControl.Return);
        }

        /// <summary>
        /// The print preview (PrintMediaModel.GetSettings) hands the report builders settings in which it sets no title
        /// format, and the builders title each image's report item (and the single image's report) by the settings'
        /// formats through the info provider (Evvovik.Business.Reporting.MediaFrameReportInfoProvider), which threw on a missing one: no preview was built. The preview's model
        /// does not load under Mono (it holds an XPS document): the settings are made as GetSettings makes them, a new
        /// ReportBuildSettings with the title formats that its code sets (a literal, else none). A frame stand-in does not
        /// load either (its contract holds WPF types): the title is expanded for no frame.
        /// </summary>
        [Fact]
        public void TheReportBuildersExpandTheTitleFormatsOfTheSettingsThatThePreviewBuilds()
        {
            var provider = new MediaFrameReportInfoProvider(null, null, null, null);
            var title = typeof(MediaFrameReportInfoProvider).GetMethod("GetImageTitle", BindingFlags.NonPublic | BindingFlags.Instance);
            var getSettings = Library.GetType("Evvovik.Business.Reporting.PrintMediaModel").Methods.Single(m => m.Name == "GetSettings").Body.Instructions;
            var made = getSettings.SkipWhile(i => i.OpCode != OpCodes.Newobj || ((MethodReference)i.Operand).DeclaringType.FullName != typeof(ReportBuildSettings).FullName).ToList();
            Assert.NotEmpty(made);
            var settings = new ReportBuildSettings();
            foreach (var set in made.Where(i => Called(i)?.StartsWith("set_") == true && Called(i).EndsWith("TitleFormat")))
            {
                typeof(ReportBuildSettings).GetMethod(Called(set)).Invoke(settings, new[] { set.Previous.OpCode == OpCodes.Ldstr ? set.Previous.Operand : null });
            }

            Assert.Equal(string.Empty, title.Invoke(provider, new object[] { null, settings.ReportTitleFormat }));
            Assert.Equal(string.Empty, title.Invoke(provider, new object[] { null, settings.ImageTitleFormat }));
        }

        /// <summary>
        /// The printer settings widget (Evvovik.Presentation.Reporting.Widgets) shows the printer's paper sizes and its selected one; the printer makes its
        /// paper sizes anew on every read (from its driver, VelnoLin.Presentation.Printing.Printer), so the view model finds the selected one in its list,
        /// and keeps the list while the printer's sizes stay, by the paper size's equality.
        /// </summary>
        [Fact]
        public void ThePrinterSettingsShowTheSelectedPaperSizeAmongThePrintersPaperSizes()
        {
            Action update = null;
            var widget = TiltHeadTests.StandIn<IPrinterSettingsWidget>(call =>
            {
                if (call.MethodName == "set_UpdateWidget")
                    update = (Action)call.Args[0];
                return call.MethodName == "get_SupportedPaperSizes" ? new[] { Paper("A4", 827, 1169), Paper("Letter", 850, 1100) }
                    : call.MethodName == "get_SelectedPaperSize" ? Paper("Letter", 850, 1100) : (object)null;
            });
            var viewModel = new PrinterSettingsWidgetViewModel(widget, new WidgetVisualizationInfo());
            Assert.Equal("Letter", viewModel.SelectedPaperSize?.DisplayName);

            var sizes = viewModel.SupportedPaperSizes;
            update();
            Assert.Same(sizes, viewModel.SupportedPaperSizes);
        }

        /// <summary>
        /// The preview's model (Evvovik.Business.Reporting.PrintMediaModel) tells of its changes by its properties' names (RaisePropertyChanged(() => Property)):
        /// the printer settings widget refreshes its paper size and orientation on SelectedPrinter's, which the printer's
        /// own dialog (OpenPrinterProperties) may change. An expression over a local variable names no property.
        /// </summary>
        [Fact]
        public void ThePreviewsModelTellsOfItsChangesByItsPropertiesNames()
        {
            var model = Library.GetType("Evvovik.Business.Reporting.PrintMediaModel");
            IEnumerable<Instruction> Before(Instruction i) { while ((i = i.Previous) != null) yield return i; }
            var named = model.Methods.Where(m => m.HasBody).SelectMany(m => m.Body.Instructions).Where(i => Called(i) == "RaisePropertyChanged")
                .Select(call => Before(call).First(i => i.OpCode == OpCodes.Ldtoken && (i.Operand is FieldReference || i.Operand is MethodReference)).Operand).ToList();
            Assert.NotEmpty(named);
            Assert.All(named, member => Assert.Contains(model.Properties, p => p.GetMethod?.Name == (member as MethodReference)?.Name));
        }

        /// <summary>
        /// A paper size as the printer makes it (its constructor is the library's own), in hundredths of an inch.
        /// </summary>
        private static PaperSize Paper(string name, int width, int height)
        {
            var constructor = typeof(PaperSize).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single();
            var types = constructor.GetParameters().Select(p => p.ParameterType).ToList();
            return (PaperSize)constructor.Invoke(new[] { Activator.CreateInstance(types[0], name, width, height), Activator.CreateInstance(types[1], width - 50d, height - 50d) });
        }

        private static string Called(Instruction instruction) => (instruction.Operand as MethodReference)?.Name;
    }
}
