using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Evvovik.Business.Export;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Messaging.Email;
using Xunit;

namespace Fenterix.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// The Outlook interop interfaces that MapiEmailService calls declare only the members used, with their DispIds:
        /// each is a dispatch interface, so that a call binds by its DispId and not by the vtable slot of its place in
        /// the declaration.
        /// </summary>
        [Fact]
        public void TheOutlookInteropInterfacesBindByDispId()
        {
            var interfaces = typeof(MapiEmailService).Assembly.GetLoadableTypes()
                .Where(type => type.IsInterface && type.Namespace == "Microsoft.Office.Interop.Outlook").ToList();

            Assert.Contains(interfaces, type => type.Name == "_MailItem");
            Assert.Empty(interfaces.Where(type => (type.GetCustomAttributes(typeof(InterfaceTypeAttribute), false).SingleOrDefault() as InterfaceTypeAttribute)?.Value
                != ComInterfaceType.InterfaceIsIDispatch).Select(type => type.Name));
        }

        /// <summary>
        /// The folder export's worker asks from its task whether to overwrite a file that stands in the folder: the shell's
        /// options dialog shows its window through the UI thread's dispatcher, not on the calling thread (a window, and
        /// the application's windows that it looks for its owner, belong to the UI thread).
        /// </summary>
        [Fact]
        public void TheOptionsDialogIsShownThroughTheDispatcher()
        {
            var show = ExaminationViewsTests.Library.GetType("VelnoLin.Shell.Dialog.DialogServiceModel").Methods
                .Single(m => m.Name == "ShowOptionsDialog" && m.Parameters.Count == 5).Body.Instructions.Select(i => i.Operand).OfType<MethodReference>().ToList();

            Assert.Contains(show, m => m.Name == "Invoke" && m.DeclaringType.FullName == "System.Windows.Threading.Dispatcher");
            Assert.DoesNotContain(show, m => m.Name == "ShowDialog");
        }

        /// <summary>
        /// The folder export: the step that Sidexis3GApp registers hands the payload of the export screen (Evvovik.Presentation.Export) to the
        /// worker (Evvovik.Business.Export), which asks the locator for the exporter of the chosen format and writes into the folder, for each
        /// item, the stream that the exporter encodes from the pixels of the item's view as its workspace renders it: the
        /// workspace (VelnoLin.Business.MediaManagement.MediaSession.MediaWorkspaceBase, or Evvovik.Sidexis.Business.Common.MediaWorkspace.SidexisMediaWorkspaceBase over it) renders with the renderer that
        /// the render service gives for its frame. Rendering and encoding name WPF's bitmaps, which do not load under Mono:
        /// the step and the worker run up to them (an item that is not written is reported by its name after the loop),
        /// the rest is read with Cecil.
        /// </summary>
        [Fact]
        public void TheFolderExportWritesWhatTheFormatsExporterEncodesFromTheWorkspacesRendering()
        {
            var asked = new List<object>();
            var shown = new List<ConfirmMessage>();
            var worker = new RasterImageExportWorker(TiltHeadTests.StandIn<ILoggerService>(call => TiltHeadTests.StandIn<ILogger>(c => null)),
                () => TiltHeadTests.StandIn<IProgressSequence>(call => null), TiltHeadTests.StandIn<IConfirmMessageController>(call => { shown.Add((ConfirmMessage)call.Args[0]); return null; }),
                TiltHeadTests.StandIn<IImporterExporterLocator>(call => { asked.Add(call.Args.Single()); return null; }), null);
            var manager = new WorkflowManager(() => new IWorkflowStep[] { new RasterImageExportWorkfowStep(worker) }, new WorkflowTests.InlineDispatcher());
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                var item = TiltHeadTests.StandIn<IRasterImageExportItem>(call => call.MethodName == "get_FileName" ? "view.png" : null);
                manager.PerformWorkflowStep<RasterImageExportWorkfowStep, RasterImageExportPayload>(new RasterImageExportPayload(new[] { item }, false, folder, new CodecFileFormat(Guid.NewGuid(), "PNG", "png"), true));
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            Assert.Equal(new object[] { "png" }, asked);
            Assert.EndsWith("\nview.png", shown.Single().Messages.Single());
            Assert.Contains(ExaminationViewsTests.Library.GetType(typeof(Evvovik.Business.Sidexis3GApp.Sidexis3GApp).FullName).Methods.Single(m => m.Name == "ConfigureContainer").Body.Instructions,
                i => i.Operand is GenericInstanceMethod m && m.GenericArguments.Select(a => a.Name).SequenceEqual(new[] { "IWorkflowStep", "RasterImageExportWorkfowStep" }));

            var write = ExaminationViewsTests.Library.GetType(typeof(RasterImageExportWorker).FullName).NestedTypes.SelectMany(t => t.Methods)
                .Single(m => m.HasBody && m.Body.Instructions.Any(i => Called(i) == "GetEncodedStream")).Body.Instructions;
            Assert.InRange(Stored(write.Single(i => Called(i) == "GetEncodedStream")), 0, int.MaxValue);
            Assert.Equal(Stored(write.Single(i => Called(i) == "GetEncodedStream")), Loaded(write.Single(i => Called(i) == "CopyTo"), 1));
            var encode = ExaminationViewsTests.Library.GetType("Evvovik.Business.Export.ExportTools").Methods.Single(m => m.Name == "GetEncodedStream").Body.Instructions;
            var export = encode.Single(i => Called(i) == "Export");
            var image = encode.Single(i => Called(i) == "ToFenterixRasterImage");
            Assert.Equal("RenderBitmap", Called(ShellRegionTests.Producer(image, 2)));
            Assert.Equal(new[] { "get_PixelData", "get_Header" }, new[] { 4, 3 }.Select(depth => Called(ShellRegionTests.Producer(export, depth))));
            Assert.All(new[] { 4, 3 }, depth => Assert.Equal(Stored(image), Loaded(ShellRegionTests.Producer(export, depth), 0)));
            Assert.InRange(Stored(image), 0, int.MaxValue);
            var returned = encode.Last(i => i.OpCode == OpCodes.Ret).Previous;
            Assert.True(returned == export || Local(returned) == Stored(export));
            Assert.Contains(ExaminationViewsTests.Library.GetType("VelnoLin.Business.MediaManagement.Contracts.Export.ExportableImageViewInfo").Methods.Single(m => m.Name == "RenderBitmap").Body.Instructions,
                i => Called(i) == "RenderExportableImageView");

            var workspaces = ExaminationViewsTests.Library.GetTypes()
                .Where(t => !t.IsAbstract && ClientContainerTests.BaseTypes(t).Any(b => b.FullName == "VelnoLin.Business.MediaManagement.MediaSession.MediaWorkspaceBase")).ToList();
            Assert.NotEmpty(workspaces);
            Assert.Empty(workspaces.Where(workspace =>
            {
                var render = ClientContainerTests.BaseTypes(workspace).SelectMany(t => t.Methods).First(m => m.Name == "RenderExportableImageView" && m.HasBody).Body.Instructions;
                var renderer = render.SingleOrDefault(i => Called(i) == "TryGetRenderer" && ((MethodReference)i.Operand).DeclaringType.Name.Contains("RenderService"));
                return renderer == null || Stored(renderer) < 0 || Stored(renderer) != Loaded(render.Single(i => Called(i) == "Render"), 4);
            }).Select(workspace => workspace.FullName));
        }

        /// <summary>
        /// A workspace renders an exported view with a renderer made for a copy of its frame (a frame view of its own,
        /// with its scene and render device): the render method lets it go once the bitmap is rendered, as
        /// MediaWorkspaceBase does; SidexisMediaWorkspaceBase's override (the light desk's, compare's, 3D's) kept every one. Read with Cecil.
        /// </summary>
        [Fact]
        public void EachWorkspaceDisposesTheRendererOfAnExportedView()
        {
            var workspaces = ExaminationViewsTests.Library.GetTypes()
                .Where(t => !t.IsAbstract && ClientContainerTests.BaseTypes(t).Any(b => b.FullName == "VelnoLin.Business.MediaManagement.MediaSession.MediaWorkspaceBase")).ToList();
            Assert.NotEmpty(workspaces);
            Assert.Empty(workspaces.Where(workspace =>
            {
                var render = ClientContainerTests.BaseTypes(workspace).SelectMany(t => t.Methods).First(m => m.Name == "RenderExportableImageView" && m.HasBody).Body.Instructions;
                var renderer = Stored(render.Single(i => Called(i) == "TryGetRenderer"));
                return !render.Any(i => Called(i) == "Dispose" && Loaded(i, 0) == renderer);
            }).Select(workspace => workspace.FullName).Distinct());
        }

        /// <summary>
        /// The plug-in API's frame renderer (Evvovik.Api.Common.V2.Internal.Rendering) renders a frame snapshot with a renderer made for it (a frame view of its
        /// own, with its scene and render device) and lets it go once the bitmap is rendered, as the workspaces' export
        /// does; it kept every one. Read with Cecil.
        /// </summary>
        [Fact]
        public void ThePlugInApisFrameRendererDisposesTheRendererThatItRendersWith()
        {
            var render = ExaminationViewsTests.Library.GetType("Evvovik.Api.Common.V2.Internal.Rendering.MediaFrameRenderer").Methods
                .Single(m => m.Name == "RenderFenterixFrame").Body.Instructions;
            var renderer = Stored(render.Single(i => Called(i) == "TryGetRenderer"));
            Assert.InRange(renderer, 0, int.MaxValue);
            Assert.Contains(render, i => Called(i) == "Dispose" && Loaded(i, 0) == renderer);
        }

        /// <summary>
        /// The folder and e-mail exports' TIFF (Evvovik.MediaImExport.FileExport.EvvovikTiffFileExporter, the format of the default profiles) gets its
        /// supplemental block inserted after the image description's text (VelnoLin.Tools.MediaFileIO.EvvovikTiffWriter), then its resolution
        /// written at the offset of its tag: each tag whose values lie outside the directory behind that text moves by the
        /// block, a RATIONAL (8 bytes a value) as a longer text does. A little-endian TIFF with a description and an X
        /// resolution behind it.
        /// </summary>
        [Fact]
        public void TheTiffsSupplementalBlockMovesTheResolutionBehindIt()
        {
            // The header, the directory at 8 (its two tags, no next one), the description's 5 bytes at 38 and the rational at 44.
            var tiff = new List<byte> { (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0, 2, 0 };
            foreach (var (id, type, offset) in new[] { (270, 2, 38u), (282, 5, 44u) })
            {
                tiff.AddRange(BitConverter.GetBytes((ushort)id).Concat(BitConverter.GetBytes((ushort)type)).Concat(BitConverter.GetBytes(type == 2 ? 5u : 1u)).Concat(BitConverter.GetBytes(offset)));
            }
            tiff.AddRange(new byte[4].Concat(System.Text.Encoding.ASCII.GetBytes("    \0\0")).Concat(BitConverter.GetBytes(72u)).Concat(BitConverter.GetBytes(1u)));
            var supplemental = new VelnoLin.Tools.MediaFileIO.Tiff.SupplementalData { SzVersion = System.Text.Encoding.ASCII.GetBytes("STF100\0"), SzExtID = new byte[21], SzTreat = new byte[13],
                SzAutoCorr = new byte[96], SzXRayParam = new byte[196], SzTakeType = new byte[5], RgchReserved = new byte[32], RgchHeadEnd = new byte[] { 0x0D, 0x0A } };

            var written = VelnoLin.Tools.MediaFileIO.EvvovikTiffWriter.SetTiffSupplemental(tiff.ToArray(), supplemental);
            var resolution = BitConverter.GetBytes(100u).Concat(BitConverter.GetBytes(1u)).ToArray();
            Assert.True(VelnoLin.Tools.MediaFileIO.EvvovikTiffWriter.SetExternalTagValue(written, 282, resolution));

            Assert.Equal(44 + 384, (int)BitConverter.ToUInt32(written, 30));
            Assert.Equal(resolution, written.Skip(44 + 384).Take(8));
            var read = VelnoLin.Tools.MediaFileIO.EvvovikTiffReader.GetTiffSupplemental(written, written.Length);
            Assert.Equal(supplemental.SzVersion, read.SzVersion);
            Assert.Equal(supplemental.SzXRayParam, read.SzXRayParam);
        }

        /// <summary>
        /// The same export appends the macro block that loading the stored TIFF took from it (Evvovik.MediaStorage.CommonLoadSaveTools.GetFixedBitmap): the
        /// bytes from the block's head, which the file's last 4 bytes place that many bytes before its end, to the end.
        /// </summary>
        [Fact]
        public void TheTiffsMacroBlockIsReadFromItsHeadToTheEnd()
        {
            var block = System.Text.Encoding.ASCII.GetBytes("SMF100\0").Concat(new byte[21]).Concat(BitConverter.GetBytes(32u)).ToArray();
            var tiff = new byte[] { (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0 }.Concat(Enumerable.Repeat((byte)7, 40)).Concat(block).ToArray();

            Assert.Equal(block, VelnoLin.Tools.MediaFileIO.EvvovikTiffReader.GetTiffMacros(tiff, tiff.Length));
        }

        private static string Called(Instruction instruction) => (instruction?.Operand as MethodReference)?.Name;

        /// <summary>The local that the instruction after a call stores its result into, or -1.</summary>
        private static int Stored(Instruction call) => Local(call.Next);

        /// <summary>The local whose value lies the given depth below the top of the stack before the instruction, or -1.</summary>
        private static int Loaded(Instruction at, int depth) => Local(ShellRegionTests.Producer(at, depth));

        private static int Local(Instruction i) => i?.Operand is VariableDefinition variable ? variable.Index
            : i == null ? -1
            : i.OpCode.Code >= Code.Ldloc_0 && i.OpCode.Code <= Code.Ldloc_3 ? i.OpCode.Code - Code.Ldloc_0
            : i.OpCode.Code >= Code.Stloc_0 && i.OpCode.Code <= Code.Stloc_3 ? i.OpCode.Code - Code.Stloc_0 : -1;
    }
}
