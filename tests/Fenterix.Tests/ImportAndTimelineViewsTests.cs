using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Evvovik.ImportModule;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The views of the import (Evvovik.ImportModule), of its grey scale editor (Evvovik.GrayScaleEditor) and the labels of the media timeline (Evvovik.Sidexis.Presentation.Common.MediaTimeline). WPF does
    /// not load under Mono: the views are read as XML, their view models and classes with Cecil (as ExaminationViewsTests).
    /// </summary>
    public class ImportAndTimelineViewsTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly ModuleDefinition Library = ThemeDictionaryTests.ReadLibraryWithWpf();

        /// <summary>
        /// The import view binds its three commands, the grid's selection, the selected item as the details' view model
        /// and the warnings; the grid's columns and the details bind the item's values, among them its own commands (the
        /// grey scale adjustment of a third-party volume), and nothing that the view models lack.
        /// </summary>
        [Fact]
        public void TheImportViewBindsItsCommandsSelectionDetailsAndWarnings()
        {
            var view = LightDeskViewsTests.Load("src/Evvovik/ImportModule/ImportView.xaml");
            var columns = view.Descendants(XName.Get("DataGrid.Columns", Presentation)).SelectMany(c => c.DescendantsAndSelf()).ToList();
            var viewModel = Type("Evvovik.ImportModule.ImportViewModel");
            var item = Type("Evvovik.ImportModule.MediaImport.MediaImportItemViewModel");
            var details = LightDeskViewsTests.Load("src/Evvovik/ImportModule/ImportItemDetails.xaml").DescendantsAndSelf().ToList();

            Assert.Empty(Missing(view.DescendantsAndSelf().Except(columns), viewModel).Concat(Missing(columns, item)).Concat(Missing(details, item)));
            Assert.Empty(new[] { "ImportCommand", "CancelCommand", "SelectMoreItemsCommand", "ImportLimitationWarningText", "LimitationWarningTextVisibility", "MaximumNumberOfFilesReachedText" }
                .Except(Bound(view.DescendantsAndSelf().Except(columns))));
            Assert.Equal("{Binding SelectedMediaImportItem}", (string)LightDeskViewsTests.Named(view, "dataGridImportFiles").Attribute("SelectedItem"));
            Assert.Equal("{Binding SelectedMediaImportItem}", (string)LightDeskViewsTests.Named(view, "_importItemDetails").Attribute("DataContext"));
            Assert.Contains("ImportLimitationWarningText", Bound(LightDeskViewsTests.Named(view, "PART_ImportLimit").DescendantsAndSelf()));
            Assert.NotEmpty(Bound(columns));
            Assert.Empty(new[] { "DoImport", "MediaDate", "Location", "AdjustHistogrammCommand", "ReassignItemCommand", "AcknowledgeDuplicateStateCommand" }.Except(Bound(details)));
        }

        /// <summary>
        /// The dialog of a folder of many files shows its capability through the header, question and hint converters
        /// (the hint's parameter the presenter _this, whose view model gives the count) and offers the volume, the single
        /// files and the abort.
        /// </summary>
        [Fact]
        public void TheFolderDialogShowsItsCapabilityThroughItsConvertersAndOffersItsChoices()
        {
            var view = LightDeskViewsTests.Load("src/Evvovik/ImportModule/VolumeOrMultipleFileSelectionDialog.xaml");
            var elements = view.DescendantsAndSelf().ToList();
            Assert.Empty(Missing(elements, Type("Evvovik.ImportModule.VolumeOrMultipleFileSelectionViewModel")));
            Assert.Empty(new[] { "OpenFolderAsVolumeCommand", "OpenFolderAsMultipleFilesCommand", "AbortSelectionCommand" }.Except(Bound(elements)));

            var converters = elements.Where(e => (string)e.Attribute(XName.Get("Key", Xaml)) != null)
                .ToDictionary(e => (string)e.Attribute(XName.Get("Key", Xaml)), e => e.Name.NamespaceName.Substring("clr-namespace:".Length) + "." + e.Name.LocalName);
            var shown = elements.SelectMany(e => e.Attributes()).Select(a => Regex.Match(a.Value, @"^\{Binding VolumeOrMultipleFileCapability, Converter=\{StaticResource (\w+)\}(, ConverterParameter=(.*))?\}$"))
                .Where(m => m.Success).ToDictionary(m => converters[m.Groups[1].Value], m => m.Groups[3].Value);
            const string Converters = "Evvovik.ImportModule.Converter.VolumeOrMultipleFile";
            Assert.Equal(new[] { "Header", "Hint", "Question" }.Select(c => Converters + c + "Converter"), shown.Keys.OrderBy(k => k));
            Assert.Equal("{x:Reference _this}", shown[Converters + "HintConverter"]);
            Assert.Equal("ContentPresenter", LightDeskViewsTests.Named(view, "_this").Name.LocalName);
        }

        /// <summary>
        /// An import started from the volume-or-files dialog of a folder (Evvovik.ImportModule.ImportController): the controller keeps the
        /// dialog that it shows and the view shown before it (the given one, else the current); the files chosen there come
        /// back to the controller while the dialog is the current view, and the interaction that they start returns on
        /// cancel to the view before the dialog, not to the dialog. The controller's dialog and its import settings are WPF
        /// controls, which do not load under Mono: its code is read with Cecil.
        /// </summary>
        [Fact]
        public void CancellingAnImportStartedFromTheVolumeOrFilesDialogReturnsToTheViewBeforeIt()
        {
            var controller = Type(typeof(ImportController).FullName);
            var kept = Code(controller, nameof(ImportController.ShowVolumeOrMultipleFileSelectionDialog)).Where(i => i.OpCode == OpCodes.Stfld)
                .ToDictionary(i => ((FieldReference)i.Operand).Name, i => (i.Previous.Operand as MethodReference)?.Name);
            Assert.Equal("get_CurrentWorkspace", kept["_viewBeforeVolumeOrFilesDialog"]);
            Assert.Contains("_volumeOrFilesDialog", kept.Keys);

            var dialog = Code(controller, "StartInteraction").SingleOrDefault(i => Field(i) == "_volumeOrFilesDialog");
            Assert.NotNull(dialog);
            Assert.Equal("get_CurrentWorkspace", (ShellRegionTests.Producer(dialog.Next, 1)?.Operand as MethodReference)?.Name);
            var whenShown = dialog.Next.OpCode == OpCodes.Beq || dialog.Next.OpCode == OpCodes.Beq_S ? (Instruction)dialog.Next.Operand
                : dialog.Next.OpCode == OpCodes.Bne_Un || dialog.Next.OpCode == OpCodes.Bne_Un_S ? dialog.Next.Next : null;
            Assert.Equal(new[] { "_viewBeforeVolumeOrFilesDialog", "_lastView" }, new[] { Field(whenShown?.Next), Field(whenShown?.Next.Next) });
            Assert.Equal("_lastView", Field(ShellRegionTests.Producer(Code(controller, nameof(ImportController.CancelItemSelection)).Single(i => (i.Operand as MethodReference)?.Name == "TryRegisterView"), 0)));
        }

        /// <summary>
        /// The grey scale editor shows its three previews, the histogram, the cut areas' switch, the bone value shift with
        /// its range and the reset, apply and cancel commands; its code hands the window's bounds to the view model.
        /// </summary>
        [Fact]
        public void TheGreyScaleEditorShowsItsViewModel()
        {
            var elements = LightDeskViewsTests.Load("src/Evvovik/GrayScaleEditor/Views/GrayScaleEditorView.xaml").DescendantsAndSelf().ToList();
            Assert.Empty(Missing(elements, Type("Evvovik.GrayScaleEditor.ViewModels.GrayScaleEditorViewModel")));
            Assert.Empty(new[] { "PreviewImageLeft", "PreviewImageMiddle", "PreviewImageRight", "HistogramImage", "ShowCutAreas", "BoneValueShift", "BoneValueShiftRange", "Apply", "Cancel", "Reset" }
                .Except(Bound(elements)));
            Assert.NotEmpty(ClientContainerTests.Calls(Type("Evvovik.GrayScaleEditor.Views.GrayScaleEditorView"), m => m.Name == "ApplyRelativeValues"));
        }

        /// <summary>
        /// The timeline's 3D items (the date labels, their mirrors, the image's mirror) hold 3D visuals as their content,
        /// which their base (UiElement3DCollection) takes as its children, and their model in the base's Model: a label
        /// whose page holds a model group has it there, AbsoluteDateTimelineLabel keeps its visuals.
        /// </summary>
        [Fact]
        public void EachTimelineItemHoldsVisualsAsItsContentAndItsModelInTheBase()
        {
            var pages = Directory.GetFiles(Path.Combine(ThemeDictionaryTests.Root, "src/Evvovik/Sidexis/Presentation/Common/MediaTimeline"), "*.xaml", SearchOption.AllDirectories)
                .Select(XDocument.Load).Select(x => x.Root)
                .Where(root => Derives(Type((string)root.Attribute(XName.Get("Class", Xaml))), "Evvovik.Sidexis.Presentation.Common.MediaTimeline.ImagePresenterControlBase"))
                .ToDictionary(root => ((string)root.Attribute(XName.Get("Class", Xaml))).Split('.').Last());
            var faults = new List<string>();
            foreach (var page in pages)
            {
                var content = page.Value.Elements().Where(e => !e.Name.LocalName.Contains(".")).ToList();
                faults.AddRange(content.Where(e => !Derives(ElementType(e), "System.Windows.Media.Media3D.Visual3D")).Select(e => $"{page.Key}: content {e.Name.LocalName} is no Visual3D"));
                faults.AddRange(page.Value.Elements().Where(e => e.Name.LocalName.EndsWith(".Model")).SelectMany(e => e.Elements())
                    .Where(e => !Derives(ElementType(e), "System.Windows.Media.Media3D.Model3D")).Select(e => $"{page.Key}: model {e.Name.LocalName} is no Model3D"));
            }

            Assert.Equal(5, pages.Count);
            Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
            Assert.Equal(3, pages["AbsoluteDateTimelineLabel"].Elements().Count(e => !e.Name.LocalName.Contains(".")));
            Assert.Equal(4, pages.Values.Count(p => p.Elements().Any(e => e.Name.LocalName.EndsWith(".Model"))));
        }

        /// <summary>
        /// Files dragged onto the client's window from outside: the import module hands the application's main
        /// window to the adapter, which takes the window's drops to the import controller; the shell, that window, allows
        /// drops (WPF raises no drop on an element that does not).
        /// </summary>
        [Fact]
        public void TheShellAllowsTheFilesDroppedOnItForTheImport()
        {
            var adapt = Code(Type(typeof(ImportModule).FullName), "OnPostInitialization").Single(i => (i.Operand as MethodReference)?.Name == "Adapt");
            Assert.Equal("get_MainWindow", ((MethodReference)ShellRegionTests.Producer(adapt, 2).Operand).Name);
            Assert.Contains(Code(Type("Evvovik.ImportModule.WpfEnvironmentToImportAdapter"), "Adapt"), i => (i.Operand as MethodReference)?.Name == "add_Drop");

            var shell = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "src/VelnoLin/Presentation/Shell/Shell.xaml")).Root;
            Assert.Equal("Window", shell.Name.LocalName);
            Assert.Equal("True", (string)shell.Attribute("AllowDrop"));
        }

        private static TypeDefinition Type(string fullName) => Library.GetType(fullName);

        private static Mono.Collections.Generic.Collection<Instruction> Code(TypeDefinition type, string method) => type.Methods.Single(m => m.Name == method).Body.Instructions;

        private static string Field(Instruction instruction) => (instruction?.Operand as FieldReference)?.Name;

        /// <summary>The first step of each binding's path in the elements' attributes.</summary>
        private static List<string> Bound(IEnumerable<XElement> elements) =>
            elements.SelectMany(e => e.Attributes()).Select(a => Regex.Match(a.Value, @"^\{Binding (?:Path=)?(\w+)").Groups[1].Value).Where(p => p.Length > 0).ToList();

        private static IEnumerable<string> Missing(IEnumerable<XElement> elements, TypeDefinition viewModel) =>
            Bound(elements).Where(p => !ClientContainerTests.BaseTypes(viewModel).SelectMany(t => t.Properties).Any(q => q.Name == p)).Select(p => $"{viewModel.Name} lacks {p}");

        /// <summary>The type of an element: a WPF type of the presentation namespace, or one of the library.</summary>
        private static TypeDefinition ElementType(XElement element) => element.Name.NamespaceName == Presentation
            ? new[] { "PresentationCore", "PresentationFramework" }.Select(a => Library.AssemblyResolver.Resolve(AssemblyNameReference.Parse(a)).MainModule)
                .SelectMany(m => m.Types).FirstOrDefault(t => t.IsPublic && t.Name == element.Name.LocalName && t.Namespace.StartsWith("System.Windows"))
            : Type(element.Name.NamespaceName.Substring("clr-namespace:".Length) + "." + element.Name.LocalName);

        private static bool Derives(TypeDefinition type, string baseType)
        {
            for (var t = type; t != null; t = t.BaseType?.Resolve())
            {
                if (t.FullName == baseType)
                    return true;
            }

            return false;
        }
    }
}
