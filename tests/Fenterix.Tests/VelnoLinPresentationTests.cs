using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Notifications;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Presentation.PatientManagement;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using Xunit;

namespace Fenterix.Tests
{
    public class VelnoLinPresentationTests
    {
        private sealed class Workspace : IMediaWorkspaceBase
        {
            public Workspace(string logicalTypeName) { LogicalTypeName = logicalTypeName; }

            public event PropertyChangedEventHandler PropertyChanged;
            public string LogicalTypeName { get; }
            public string LogicalCategoryName => "Evvovik";
            public MixinContainer MixinContainer { get; } = new MixinContainer();
            public bool CanAdd(AddFramesContext addFramesContext) => true;
            public bool CanAdd(IEnumerable<IMediaSummaryContainer> items) => true;
            public IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media) => Enumerable.Empty<MemCostToken>();
        }

        private sealed class Suitable : ISuitableWorkspaceInfo
        {
            public Suitable(string logicalTypeName, WorkspaceCategoryInfo category, bool isSuitable, bool isPrefered = false)
            {
                TargetWorkspace = new Workspace(logicalTypeName);
                WorkspaceCategoryInfo = category;
                IsSuitable = () => isSuitable;
                IsPrefered = isPrefered;
            }

            public IMediaWorkspaceBase TargetWorkspace { get; }
            public WorkspaceCategoryInfo WorkspaceCategoryInfo { get; }
            public Func<bool> IsSuitable { get; }
            public bool IsPrefered { get; }
        }

        private sealed class OpenMediaModel : IOpenMediaModel
        {
            private IEnumerable<ISuitableWorkspaceInfo> _suitableNewWorkspaces = Enumerable.Empty<ISuitableWorkspaceInfo>();

            public event PropertyChangedEventHandler PropertyChanged;
            public List<IWorkspaceInfo> Opened { get; } = new List<IWorkspaceInfo>();

            public IEnumerable<ISuitableWorkspaceInfo> SuitableNewWorkspaces
            {
                get => _suitableNewWorkspaces;
                set
                {
                    _suitableNewWorkspaces = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SuitableNewWorkspaces)));
                }
            }

            public IEnumerable<ISuitableWorkspaceInfo> SuitableOpenWorkspaces => Enumerable.Empty<ISuitableWorkspaceInfo>();
            public void Open(IWorkspaceInfo workspace) => Opened.Add(workspace);
        }

        [Fact]
        public void TheOpenMediaTabsListTheRegisteredWorkspacesByPhaseAndOpenTheSuitableOnes()
        {
            var uiResources = new UiResourceRegistrar();
            var registrar = new OpenMediaRegistrar(uiResources);
            var exam = new WorkspaceCategoryInfo("Examination", "IconExam", null, "Exam");
            var plan = new WorkspaceCategoryInfo("Planning", "IconPlan", null, "Plan");
            registrar.RegisterWorkspaceInOpenMediaControl("Lightdesk", exam, "Light desk", "IconLightdesk", null);
            registrar.RegisterWorkspaceInOpenMediaControl("Compare", exam, "Compare", "IconCompare", null, "Compares media", "Select two media", "Com-pare");
            registrar.RegisterWorkspaceInOpenMediaControl("Implant", plan, "Implant planning", "IconImplant", null);
            // The category alone is what OpenMediaModel reads; without the name and icon the workspace is not offered.
            uiResources.Register("Unnamed", exam);

            Assert.Same(exam, uiResources.GetUiDescriptionSet<WorkspaceCategoryInfo>("Compare"));

            var lightdesk = new Suitable("Lightdesk", exam, true, isPrefered: true);
            var implant = new Suitable("Implant", plan, false);
            var compare = new Suitable("Compare", exam, true);
            var model = new OpenMediaModel { SuitableNewWorkspaces = new ISuitableWorkspaceInfo[] { lightdesk, implant, compare, new Suitable("Unnamed", exam, true) } };
            var viewModel = new OpenMediaViewModel(model, uiResources);

            Assert.Equal(new[] { "Exam", "Plan" }, viewModel.Phases.Select(phase => phase.Key));
            Assert.Equal("Examination", viewModel.Phases[0].Name);
            Assert.Equal(new[] { "Light desk", "Compare" }, viewModel.Phases[0].NewWorkspaces.Select(workspace => workspace.Name));
            Assert.Equal("Lightdesk", viewModel.Phases.SelectMany(phase => phase.NewWorkspaces).Single(workspace => workspace.IsDefault).WorkspaceInfo.TargetWorkspace.LogicalTypeName);

            var compareButton = viewModel.Phases[0].NewWorkspaces[1];
            Assert.Equal("Com-pare", compareButton.NameWithHyphen);
            Assert.Equal("Select two media", compareButton.DisabledToolTip);
            var implantButton = viewModel.Phases[1].NewWorkspaces.Single();
            Assert.False(implantButton.IsEnabled);
            implantButton.Open();
            compareButton.Open();
            Assert.Equal(new IWorkspaceInfo[] { compare }, model.Opened);

            var raised = new List<string>();
            // The view model holds its handlers weakly: this one is kept alive to the end.
            PropertyChangedEventHandler handler = (sender, args) => raised.Add(args.PropertyName);
            viewModel.PropertyChanged += handler;
            model.SuitableNewWorkspaces = new ISuitableWorkspaceInfo[] { implant };
            Assert.Equal(new[] { nameof(OpenMediaViewModel.Phases) }, raised);
            Assert.Equal("Plan", viewModel.Phases.Single().Key);
            Assert.DoesNotContain(viewModel.Phases.Single().NewWorkspaces, workspace => workspace.IsDefault);
            GC.KeepAlive(handler);
        }

        [Fact]
        public void TheGreyWindowOfASliceMapsItsGreyValuesToBlackARampAndWhiteOrToTheEditingColours()
        {
            // As a slice's visu manager sets it up: one BGRA entry for each 16-bit grey value.
            var window = new TFModelVolumeColorGrayScaleRamp(0, ushort.MaxValue, 0, 0, 1, false);
            var lut = TransferFuncLutProvider<uint>.Create(window, new TransferFuncLutSampler(1 << 16), TransferFunctionMappers.ColorToUIntBGRA);
            uint Grey(byte value) => 0xFF000000u | (uint)(value << 16 | value << 8 | value);

            window.Min = 16384;
            window.Max = 49152;
            window.Update();

            Assert.Equal(Grey(0), lut.Lut[1000]);
            Assert.Equal(Grey(255), lut.Lut[60000]);
            Assert.InRange(lut.Lut[32768] & 0xFF, 126u, 129u);

            window.ApplyInversion = true;
            window.Update();
            Assert.Equal(Grey(255), lut.Lut[1000]);
            Assert.Equal(Grey(0), lut.Lut[60000]);

            // While the window is edited, the grey values outside it are marked in colour.
            window.OutOfRangeColors = new OutOfRangeColors(new ArgbColor(127, 68, 95, 135), new ArgbColor(102, 248, 168, 0));
            window.Update();
            Assert.Equal(0x7F445F87u, lut.Lut[1000]);
            Assert.Equal(0x66F8A800u, lut.Lut[60000]);
        }

        private sealed class Row : IDataListPresentationItem<string>
        {
            public int Index { get; set; }
            public bool IsEmpty => false;
            public void AttachData(string dataObject) { }
            public void AttachDataAsync(Task<string> task) { }
            public void Reset() { }
        }

        private sealed class RowFactory : IDataListPresentationItemFactory<Row>
        {
            public Row Create(int index) => new Row { Index = index };
            public Row Create(object source) => new Row { Index = -1 };
            public Row Create(Row original) => new Row { Index = original.Index };
        }

        private sealed class Names : IListDataProvider<string>
        {
            public List<string> Items { get; } = new List<string> { "Ann" };
            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler<PatientCollectionChangedEventArgs> CollectionChanged;
            public bool UsesPaging => false;
            public int Count => Items.Count;
            public string TryGetDataAt(int index) => Items[index];
            public Task<string> TryGetDataAtAsync(int index) => Task.FromResult(Items[index]);
            public Task InitializeAsync() => Task.CompletedTask;

            public void Add(string name)
            {
                Items.Add(name);
                CollectionChanged?.Invoke(this, new PatientCollectionChangedEventArgs(false, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, name, Items.Count - 1)));
            }
        }

        [Fact]
        public async Task ThePatientListShowsAnAddedRowWhenItIsToldOfIt()
        {
            var names = new Names();
            var list = new VirtualReadOnlyCollection<string, Row>(names, new RowFactory(), null);
            await list.LoadCountAsync();
            var shown = new List<int[]>();
            // A bound list view reads the rows below Count when it is told of the change.
            list.CollectionChanged += (sender, args) => shown.Add(list.Select(row => row.Index).ToArray());

            names.Add("Bob");

            Assert.Equal(new[] { 0, 1 }, shown.Single());
        }
    }
}
