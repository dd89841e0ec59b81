using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Evvovik.Sidexis.Business.Common.Contracts;
using Microsoft.Practices.Unity;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts.Exception;
using VelnoLin.Shell.Widgets.Toolbar;
using VelnoLin.Shell.Widgets.Widget;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The toolbar widgets of the shell: the catalog hands each toolbar clones of the widgets registered for it,
    /// a collect policy reports them through the widget controller to the toolbar model, and the toolbar view
    /// model turns the model's widgets into ordered items, one per category.
    /// </summary>
    // The light desk's test publishes a process-wide event (the current workspace), as the tests of that collection do.
    [Collection("SQLite data layer")]
    public class ShellWidgetTests
    {
        private sealed class Toolbar : IRegistrationCategory
        {
            public Toolbar(string name) { Name = name; }
            public string Name { get; }
        }

        /// <summary>
        /// A command widget that works on text contexts only, and on none that is empty: its check reads its Context.
        /// </summary>
        private sealed class UpperCaseWidget : CommandWidgetModelBase<object>
        {
            public UpperCaseWidget(string id, WidgetCategories category) : base(id, new WidgetCategoryModel { Type = category }) { }
            public List<Tuple<object, object>> ContextChanges { get; } = new List<Tuple<object, object>>();
            public string Result { get; private set; }
            public override IEnumerable<Type> AcceptableContextTypes => new[] { typeof(string) };
            public override bool IsReadyForContext(object context) => base.IsReadyForContext(context) && ((string)Context).Length > 0;
            protected override bool CanExecuteCommand() => ((string)Context).Length > 0;
            protected override void ExecuteCommand() => Result = ((string)Context).ToUpperInvariant();
            protected override void ContextChanged(object oldValue, object newValue) => ContextChanges.Add(Tuple.Create(oldValue, newValue));
        }


        /// <summary>
        /// Stands for the light desk's workspace over a stored 2D image, which Mono cannot load: it takes what its raster
        /// frame handles, and hands the interaction set on it to the frame.
        /// </summary>
        private sealed class LightDesk : IInteractionHost
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public IInteraction Interaction { get; private set; }
            public IInteraction FrameInteraction { get; private set; }
            public bool CanHandleInteraction(IInteraction interaction) => interaction is NoSpecificInteraction || interaction is DistanceMeasurementInteraction;

            public void SetInteraction(IInteraction interaction)
            {
                Interaction = FrameInteraction = interaction;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Interaction)));
            }
        }

        private sealed class LightDeskToolbarCollectPolicy : Evvovik.Sidexis.Business.Common.MediaWorkspaceWidgetCollectPolicy<IMediaWorkspaceModel>
        {
            public LightDeskToolbarCollectPolicy(FenterixEventAggregator eventAggregator, IWidgetCatalog catalog)
                : base(new[] { ToolbarRegistrationCategory.LightDesk }, eventAggregator, catalog, null)
            {
            }
        }

        /// <summary>The light desk's workspace model: a workspace whose interactions the host takes.</summary>
        private sealed class LightDeskWorkspace : System.Runtime.Remoting.Proxies.RealProxy, System.Runtime.Remoting.IRemotingTypeInfo
        {
            private readonly LightDesk _host;

            public LightDeskWorkspace(LightDesk host) : base(typeof(IMediaWorkspaceModel)) => _host = host;

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o) => fromType.IsAssignableFrom(typeof(IMediaWorkspaceModel)) || fromType.IsInstanceOfType(_host);

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
                var result = call.MethodBase.DeclaringType.IsInstanceOfType(_host) ? call.MethodBase.Invoke(_host, call.Args)
                    : call.MethodBase.Name == "GetType" ? typeof(IMediaWorkspaceModel) : call.MethodBase.Name == "GetHashCode" ? 1 : (object)null;
                return new System.Runtime.Remoting.Messaging.ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class ToolbarCollectPolicy : IWidgetCollectPolicy
        {
            public Action<IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback { get; set; }
        }

        private sealed class WidgetView : IWidgetView
        {
            public IWidgetViewModel ViewModel { get; set; }
        }

        private sealed class WidgetViewModel : IWidgetViewModel
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public IWidgetModel Model { get; set; }
            public bool IsEnabled => true;
            public WidgetCategoryViewModel Category { get; set; }
            public WidgetPresentationSize PresentationSize { get; set; }
            public string Id => Model.Id;
            public string Group => "DefaultGroup";
            public bool HighLightWhenDisabled => false;
            public bool Disposed { get; private set; }
            public void Dispose() => Disposed = true;
        }

        /// <summary>A view factory as the modules register one: visualization info given, the view made per model.</summary>
        private sealed class UpperCaseWidgetViewFactory : IWidgetViewFactory
        {
            private readonly IWidgetVisualizationInfoFactory _visualizationInfoFactory = new WidgetVisualizationInfoFactory(new WidgetCategoryViewModelFactory());
            public Type WidgetCreationType => typeof(UpperCaseWidget);
            public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
            {
                var size = widgetModel.Id.StartsWith("big") ? WidgetPresentationSize.Big : WidgetPresentationSize.Small;
                var info = _visualizationInfoFactory.Create(widgetModel.Category.Type, size);
                return new WidgetView { ViewModel = new WidgetViewModel { Model = widgetModel, Category = info.Category, PresentationSize = info.PresentationSize } };
            }
        }

        [Fact]
        public void ACollectedToolbarShowsItsOwnCopiesOfTheCatalogWidgetsBoundToTheContext()
        {
            var lightDesk = new Toolbar("LightDesk");
            var printPreview = new Toolbar("PrintPreview");
            var catalog = new WidgetCatalog();
            var shout = new UpperCaseWidget("shout", WidgetCategories.Editing);
            var print = new UpperCaseWidget("print", WidgetCategories.Printing);
            catalog.Register(shout, new[] { lightDesk });
            catalog.Register(print, new[] { printPreview, lightDesk });

            var policy = new ToolbarCollectPolicy();
            var toolbarModel = new ToolbarModel();
            new WidgetController(policy, new WorkflowTests.InlineDispatcher(), toolbarModel);

            policy.UpdateWidgetRequiredCallback(catalog.Get<object>("text", categories => categories.Contains(lightDesk)).ToList(), true);

            var widgets = toolbarModel.Widgets.OfType<UpperCaseWidget>().ToList();
            Assert.Equal(new[] { "shout", "print" }, widgets.Select(w => w.Id));
            Assert.DoesNotContain(shout, widgets);
            Assert.All(widgets, w => Assert.Equal("text", w.Context));
            Assert.Null(shout.Context);
            Assert.True(widgets[0].CanExcecute());
            widgets[0].Excecute();
            Assert.Equal("TEXT", widgets[0].Result);

            // The next context replaces the toolbar's widgets and drops the context of the old ones.
            policy.UpdateWidgetRequiredCallback(catalog.Get<object>("next", categories => categories.Contains(printPreview)).ToList(), true);
            Assert.Equal(new[] { "print" }, toolbarModel.Widgets.Select(w => w.Id));
            Assert.All(widgets, w => Assert.Null(w.Context));
            Assert.Equal(Tuple.Create<object, object>("text", null), widgets[1].ContextChanges.Last());
        }

        [Fact]
        public void AWidgetThatCannotWorkOnTheContextIsOfferedWithoutItAndStaysDisabled()
        {
            var toolbar = new Toolbar("Imaging3D");
            var catalog = new WidgetCatalog();
            var widget = new UpperCaseWidget("shout", WidgetCategories.Editing);
            catalog.Register(widget, new[] { toolbar });

            var offered = (UpperCaseWidget)catalog.Get<object>(42, categories => categories.Contains(toolbar)).Single();
            Assert.Null(offered.Context);
            Assert.False(offered.CanExcecute());
            offered.Excecute();
            Assert.Null(offered.Result);

            // Nor does it keep a context that its check, reading its Context, finds it not ready for.
            Assert.Null(catalog.Get<object>(string.Empty, categories => true).Cast<UpperCaseWidget>().Single().Context);

            // Only widgets of the asked context type are offered.
            Assert.Empty(catalog.Get("text", categories => true));

            catalog.Unregister(widget);
            Assert.Empty(catalog.Get<object>("text", categories => true));
        }

        [Fact]
        public void TheToolbarViewModelGroupsTheWidgetsByCategoryAndOrdersThemBySizeThenId()
        {
            var toolbarModel = new ToolbarModel();
            var arbiter = new WidgetToolbarItemOrderArbiter(new WidgetOrderRule(), new WidgetCategoryGroupRule());
            var viewModel = new ToolbarViewModel(new IWidgetViewFactory[] { new UpperCaseWidgetViewFactory() }, arbiter) { Model = toolbarModel };

            toolbarModel.Initialize(new IWidgetModel[]
            {
                new UpperCaseWidget("big-zoom", WidgetCategories.ViewAssist),
                new UpperCaseWidget("rotate", WidgetCategories.ViewAssist),
                new UpperCaseWidget("print", WidgetCategories.Printing),
                new UpperCaseWidget("fit", WidgetCategories.ViewAssist),
            }, false);

            Assert.Equal(new[] { "ViewAssist", "Printing" }, viewModel.ToolbarItems.Select(item => item.Category.DisplayName));
            Assert.Equal(new[] { "fit", "rotate", "big-zoom" }, viewModel.ToolbarItems[0].ToolbarItems.Select(view => view.ViewModel.Id));

            // New widgets replace the items, and the view models of the old views are disposed.
            var oldViewModels = viewModel.ToolbarItems.SelectMany(item => item.ToolbarItems).Select(view => (WidgetViewModel)view.ViewModel).ToList();
            toolbarModel.Initialize(new IWidgetModel[] { new UpperCaseWidget("print", WidgetCategories.Printing) }, true);
            Assert.Equal("Printing", viewModel.ToolbarItems.Single().Category.DisplayName);
            Assert.All(oldViewModels, vm => Assert.True(vm.Disposed));

            // Widgets that the toolbar holds stay when they are supplied again beside new ones.
            toolbarModel.Initialize(new[] { toolbarModel.Widgets.Single(), new UpperCaseWidget("fit", WidgetCategories.ViewAssist) }, false);
            Assert.Equal(new[] { "ViewAssist", "Printing" }, viewModel.ToolbarItems.Select(item => item.Category.DisplayName));

            var unknown = new ToolbarViewModel(Enumerable.Empty<IWidgetViewFactory>(), arbiter);
            Assert.Throws<WidgetViewFactoryNotFoundException>(() => unknown.Model = toolbarModel);
        }

        /// <summary>
        /// The print buttons and the lowpass filter carry the ids that the V1 API names (SystemBuiltinWidgets, with which a
        /// plug-in's order delegate compares the order rule's hints), and the Sidexis order rule ranks the print buttons at
        /// 800 and 900: Evvovik.Presentation.Reporting.Module registers each with that id (read with Cecil: the module names WPF types), which the
        /// extension hands to the catalog registration, the widget's id, in place of the widget's class name.
        /// </summary>
        [Fact]
        public void ThePrintButtonsAndTheLowpassFilterCarryTheIdsThatTheApiNamesAndTheOrderRuleRanks()
        {
            var types = ModuleDefinition.ReadModule(typeof(WidgetCatalog).Assembly.Location).GetTypes().ToList();
            var ids = new Dictionary<string, string>();
            foreach (var call in types.Single(t => t.FullName == "Evvovik.Presentation.Reporting.Module").Methods.Single(m => m.Name == "OnInitialization").Body.Instructions
                         .Where(i => i.Operand is GenericInstanceMethod m && m.Name == "RegisterCommandWidget" && m.GenericArguments[0].Name.EndsWith("PrintWidget")))
            {
                var parameters = ((MethodReference)call.Operand).Parameters.Select(p => p.Name).ToList();
                Assert.Contains("id", parameters);
                var id = (FieldReference)ShellRegionTests.Producer(call, parameters.Count - 1 - parameters.IndexOf("id")).Operand;
                ids[((GenericInstanceMethod)call.Operand).GenericArguments[0].Name] = (string)typeof(WidgetCatalog).Assembly.GetType(id.DeclaringType.FullName).GetField(id.Name).GetValue(null);
            }

            Assert.Contains(types.Single(t => t.Name == "FenterixContainerExtensions" && t.Namespace == "VelnoLin.Shell.Widgets.Extensions").NestedTypes, t => t.Fields.Any(f => f.Name == "id")
                && t.Methods.Any(m => m.Body.Instructions.Any(i => (i.Operand as FieldReference)?.Name == "id") && m.Body.Instructions.Any(i => (i.Operand as MethodReference)?.Name == nameof(IWidgetCatalogRegistration.RegisterWidget))));
            Assert.Equal(Evvovik.Api.Common.V1.Shell.SystemBuiltinWidgets.SingleImagePrint, ids["ImagePrintWidget"]);
            Assert.Equal(Evvovik.Api.Common.V1.Shell.SystemBuiltinWidgets.MultipleImagePrint, ids["WorkspacePrintWidget"]);
            var hints = new Evvovik.Sidexis.Presentation.Common.SidexisWidgetOrderRule().GetOrderHints().ToDictionary(hint => hint.Item1, hint => hint.Item2);
            Assert.Equal(800, hints[ids["ImagePrintWidget"]]);
            Assert.Equal(900, hints[ids["WorkspacePrintWidget"]]);

            var lowpass = new Evvovik.Business.Filters.LowpassFilterCommandWidget(new WidgetCategoryModel()).Id;
            Assert.Equal(Evvovik.Api.Common.V1.Shell.SystemBuiltinWidgets.ViewFilter_AddLowpass, lowpass);
            Assert.Equal(2000, hints[lowpass]);
        }

        /// <summary>
        /// The light desk's module registers for the light desk's toolbar the rotate and reset widgets and one toggle for
        /// each interaction that FenterixWidgetIds names and the library holds (read from its code with Cecil: the module
        /// names WPF types). The distance measurement toggle, as the catalog registration builds it and Evvovik.Sidexis.Business.Common's collect
        /// policy collects it for the light desk's toolbar when a workspace becomes the current one (the workspace handed
        /// on as the host of its frames' interaction), sets its interaction, and a second toggle ends it. The light desk's
        /// workspace model and its raster frames do not load under Mono (MediaWorkspaceBase and MediaFrameBase name
        /// PresentationCore types), so a workspace that hands its interactions to a host stands for them.
        /// </summary>
        [Fact]
        public void TheLightDeskRegistersItsFrameToolsAndTheDistanceMeasurementTogglesOnTheWorkspace()
        {
            var types = ModuleDefinition.ReadModule(typeof(WidgetCatalog).Assembly.Location).GetTypes().ToList();
            var registered = new List<string>();
            var named = new List<string>();
            foreach (var instruction in types.Single(t => t.FullName == "Evvovik.Presentation.MediaDisplay.MediaDisplayModule")
                         .Methods.Single(m => m.Name == "OnInitialization").Body.Instructions.Where(i => i.Operand is MemberReference))
            {
                var member = (MemberReference)instruction.Operand;
                if (member is GenericInstanceMethod method && method.Name.StartsWith("Register") && method.Name.Contains("CommandWidget"))
                {
                    if (named.Contains("get_LightDesk") || named.Contains("get_All"))
                        registered.Add(method.GenericArguments[0].Name);
                    named.Clear();
                }
                else
                    named.Add(member.Name);
            }

            var toggles = types.Where(t => t.BaseType is GenericInstanceType b && b.ElementType.FullName == typeof(MediaWorkspaceInteractionToggleCommandWidget<>).FullName)
                .ToDictionary(t => ((GenericInstanceType)t.BaseType).GenericArguments[0].Name, t => t.Name);
            var interactions = typeof(FenterixWidgetIds).GetFields().Where(f => f.Name.StartsWith("MediaFrameInteraction_"))
                .Select(f => f.Name.Substring("MediaFrameInteraction_".Length) + "Interaction")
                .Where(name => types.Any(t => t.FullName == typeof(NoSpecificInteraction).Namespace + "." + name)).ToList();
            Assert.Contains("DistanceMeasurementInteraction", interactions);
            Assert.All(interactions, interaction => Assert.Contains(interaction, toggles.Keys));
            Assert.Superset(new HashSet<string>(interactions.Select(interaction => toggles[interaction])
                .Concat(new[] { nameof(RotateQuarterClockwiseCommandWidget), nameof(RotateQuarterAntiClockwiseCommandWidget), nameof(ResetBrightnessContrastCommandWidget) })), new HashSet<string>(registered));

            var container = new FenterixContainer(new UnityContainer());
            container.Register<INotifyPropertyChangedListener, NotifyPropertyChangedListener>();
            var catalog = new WidgetCatalog();
            new WidgetCatalogRegistration(container, catalog).RegisterWidget<ToggleDistanceMeasurementCommandWidget>(nameof(ToggleDistanceMeasurementCommandWidget), WidgetCategories.MeasurementTools, new[] { ToolbarRegistrationCategory.LightDesk });
            // The light desk's toolbar collects its widgets when a workspace becomes the current one, through Evvovik.Sidexis.Business.Common's collect
            // policy with the light desk's toolbar (LightDeskWidgetCollectPolicy, whose workspace class Mono cannot load).
            var lightDesk = new LightDesk();
            var eventAggregator = new FenterixEventAggregator();
            var collected = new List<IWidgetModel>();
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                new LightDeskToolbarCollectPolicy(eventAggregator, catalog) { UpdateWidgetRequiredCallback = (widgets, force) => collected.AddRange(widgets) };
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }

            eventAggregator.GetEvent<VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents.CurrentMediaWorkspaceChangedEvent>()
                .Publish(new VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents.CurrentMediaWorkspaceChangedEventArgs(null, null, (IMediaWorkspaceModel)new LightDeskWorkspace(lightDesk).GetTransparentProxy()));
            var widget = (ToggleDistanceMeasurementCommandWidget)Assert.Single(collected);

            Assert.Equal(FenterixWidgetIds.MediaFrameInteraction_DistanceMeasurement, widget.Id);
            Assert.False(widget.IsChecked);
            Assert.True(widget.CanExcecute());
            widget.Excecute();
            Assert.IsType<DistanceMeasurementInteraction>(lightDesk.FrameInteraction);
            Assert.True(widget.IsChecked);
            widget.Excecute();
            Assert.IsType<NoSpecificInteraction>(lightDesk.FrameInteraction);
            Assert.False(widget.IsChecked);
        }

        /// <summary>
        /// A tool that one frame of the light desk refuses (the distance measurement beside a thick slice) goes to each of its
        /// frames all the same, and the raster frame keeps it: the workspace hands its interaction to the maximized frame
        /// and to each frame, and the frame's SetInteraction (MediaFrameBase's) neither asks whether it can handle it nor
        /// throws, but stores it where its Interaction reads it; a frame's view shows its refusal itself. Read with Cecil:
        /// the workspace model and its frames do not load under Mono.
        /// </summary>
        [Fact]
        public void TheLightDeskHandsAToolToEachFrameAndItsRasterFrameKeepsItBesideAFrameThatRefusesIt()
        {
            var desk = ExaminationViewsTests.Library.GetType("Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel");
            var handed = desk.NestedTypes.SelectMany(t => t.Methods).Where(m => m.Name.Contains("InteractionContextChanged"))
                .Concat(desk.Methods.Where(m => m.Name == "InteractionContextChanged")).SelectMany(m => m.Body.Instructions);
            Assert.Equal(2, handed.Count(i => i.Operand is MethodReference m && m.Name == nameof(IInteractionHost.SetInteraction) && m.DeclaringType.Name == nameof(IInteractionHost)));

            var frame = ClientContainerTests.BaseTypes(ExaminationViewsTests.Library.GetType("VelnoLin.Business.MediaManagement.MediaFrame.MediaFrameRasterImageModel")).SelectMany(t => t.Methods).ToList();
            var set = frame.Single(m => m.Name == nameof(IInteractionHost.SetInteraction)).Body.Instructions;
            var held = (FieldReference)frame.Single(m => m.Name.EndsWith("IInteractionHost.get_Interaction")).Body.Instructions.Single(i => i.OpCode == OpCodes.Ldfld).Operand;
            Assert.DoesNotContain(set, i => i.OpCode == OpCodes.Throw || (i.Operand as MethodReference)?.Name == nameof(IInteractionHost.CanHandleInteraction));
            Assert.Contains(set, i => i.OpCode == OpCodes.Stfld && ((FieldReference)i.Operand).Name == held.Name && i.Previous.OpCode == OpCodes.Ldarg_1);
        }

        /// <summary>
        /// The region editor's tooth chart selection and the medium's regions, kept in step by OdontogramHelper: a chart
        /// entry that no region backs puts a new one past the end of the regions, so its insert throws; the regions' next
        /// change still reaches the chart, instead of the sync stopping in both directions for good. StartSync's weak event
        /// manager is WPF's, which Mono lacks, so the helper's two handlers are attached here as it attaches them.
        /// </summary>
        [Fact]
        public void TheToothChartSyncGoesOnAfterAChangeThatCouldNotBeMirrored()
        {
            var chart = new ObservableCollection<OdontogramAnatomicRegion> { new OdontogramAnatomicRegion(OdontogramAnatomicRegionName.Tooth11, "11") };
            var regions = new ObservableCollection<IAnatomicRegion>();
            var helper = new OdontogramHelper(chart, regions, new ToolsExtensionsTests.TestThreadDispatcher());
            chart.CollectionChanged += (NotifyCollectionChangedEventHandler)Delegate.CreateDelegate(typeof(NotifyCollectionChangedEventHandler), helper, "OdontogramModelsCollectionChanged");
            regions.CollectionChanged += (NotifyCollectionChangedEventHandler)Delegate.CreateDelegate(typeof(NotifyCollectionChangedEventHandler), helper, "AnatomicRegionsCollectionChanged");

            Assert.Throws<ArgumentOutOfRangeException>(() => chart.Add(new OdontogramModel(AnatomicRegion.CreateFromString("12", true), OdontogramAnatomicRegionName.Tooth12, "12")));
            var region = AnatomicRegion.CreateFromString("13", true);
            regions.Add(region);

            Assert.Same(region, Assert.IsType<OdontogramModel>(chart[0]).AnatomicRegion);
        }
    }
}
