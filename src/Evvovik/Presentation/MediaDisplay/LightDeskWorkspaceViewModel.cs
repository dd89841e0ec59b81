/*
 * Presents a light-desk workspace model as one observable list of element view models (media
 * frames and placeholders). It tracks a current element and at most one maximized frame, and
 * exposes commands for closing, maximizing, scaling, rotating, printing, cycling and changing
 * views. Model changes come in through a property listener attached in AttachToModel; it
 * resynchronizes the element list and maps the model's current and maximized items back to view
 * models. User actions go out as calls on the model, whose change notifications then come back
 * through that listener. Image swapping runs as a task chain that builds a swapping view model,
 * shows it modally on the dispatcher and releases the input lock, with a lock-guarded flag
 * preventing overlapping swaps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaAspectes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Callbacks.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaDisplay;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.Exposure.Client.Viewsets.Editor.Views;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

// ReSharper disable ConvertToLambdaExpression

// ReSharper disable AnonymousMethodArgument

namespace Evvovik.Presentation.MediaDisplay
{
    using VelnoLin.Data.Dto;

    /// <summary>
    ///     ViewModel for the LightdeskView.
    /// </summary>
    public class LightDeskWorkspaceViewModel
        : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>, ILightDeskWorkspaceViewModel
    {
        /// <summary>
        /// Backs ViewRequests, which exposes it only as IObservable, so subscribers can observe
        /// requests but not push them.
        /// </summary>
        private readonly CachedObservable<IRequest> _viewRequests = new CachedObservable<IRequest>();

        /// <summary>
        /// The argument pairs the outer frame view model with a target MFType; both delegates cast
        /// SourceContext.InnerViewModel to IMediaFrameViewModelVolProjection, so an inner view
        /// model of another type makes the cast throw.
        /// </summary>
        private readonly FenterixUICommand<FenterixContextUICommandArg<ILightDeskMediaFrameViewModel, MFType>>
            _changeMediaViewCommand;

        /// <summary>
        /// Maps model items (frames and placeholders, typed as object) to element view models
        /// through ElementViewModelConstructFunc; its ObservableCollection is what
        /// MediaWorkspaceElementViewModels wraps.
        /// </summary>
        private readonly ObservableCollectionSynchronizer<object, ILightDeskElementViewModel>
            _mediaFrameViewModelCollectionSynchronizer;

        /// <summary>
        /// Non-null means the workspace is in maximized mode; HasMaximizedFrame reads this field
        /// directly, without CurrentElementViewModelLock.
        /// </summary>
        private ILightDeskMediaFrameViewModel _maximizedFrameViewModel;
        /// <summary>
        /// Holds either a frame or a placeholder view model; every read and write goes through
        /// CurrentElementViewModelLock.
        /// </summary>
        private ILightDeskElementViewModel _currentElementViewModel;
        /// <summary>
        /// Carries the handlers attached in AttachToModel; ModelChanged detaches it from the
        /// previous model before attaching to the new one.
        /// </summary>
        private INotifyPropertyChangedTalkThroughListener _propertyListener;

        /// <summary>
        ///     Save Scrolling Position to restore it after demaximizing a frame.
        /// </summary>
        private Point _scrollPositionBeforeMaximize;

        /// <summary>
        /// Bound to the view's scroll position; ExecuteMaximizeSpecificFrame also uses these as the
        /// maximized frame's X and Y.
        /// </summary>
        private double _verticalScrollOffset;
        private double _horizontalScrollOffset;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LightDeskWorkspaceViewModel" /> class.
        /// </summary>
        public LightDeskWorkspaceViewModel(DynamicMediaWorkspaceViewModelBaseDIArgs baseDiArgs, IFenterixEventAggregator eventAggregator,
            IUIDispatcherContext dispatcherContext, ILoggerService loggerService, IMediaSessionManager mediaSessionManager,
            IHideMediaWorkflow mediaHider, IMoveMediaWorkflow mediaMover, Func<LightDeskMediaFrameViewModel> outerMediaFrameViewModelFactory,
            Func<PlaceholderViewModel> placeholderViewModelFactory, IUserInputController userInputController,
            IViewsetChangedBroker viewsetChangedBroker, IViewsetRepository viewsetRepository, IViewboxRenderStrategy viewboxRenderStrategy,
            IViewsetMutationService viewsetMutationService)
            : base(baseDiArgs)
        {
            EventAggregator = eventAggregator;
            DispatcherContext = dispatcherContext;
            LoggerService = loggerService;
            MediaSessionManager = mediaSessionManager;
            MediaHider = mediaHider;
            MediaMover = mediaMover;
            OuterMediaFrameViewModelFactory = outerMediaFrameViewModelFactory;
            PlaceholderViewModelFactory = placeholderViewModelFactory;
            UserInputController = userInputController;
            ViewsetChangedBroker = viewsetChangedBroker;
            ViewsetRepository = viewsetRepository;
            ViewboxRenderStrategy = viewboxRenderStrategy;
            ViewsetMutationService = viewsetMutationService;
            // Both delegates unwrap the outer frame to its inner view model, so the change-view
            // logic in ExecuteChangeView and CanExecuteChangeView always works on the inner
            // frame's model.
            _changeMediaViewCommand =
                new FenterixUICommand<FenterixContextUICommandArg<ILightDeskMediaFrameViewModel, MFType>>(
                    arg => ExecuteChangeView((IMediaFrameViewModelVolProjection)arg.SourceContext.InnerViewModel, arg.Parameter),
                    arg => CanExecuteChangeView((IMediaFrameViewModelVolProjection)arg.SourceContext.InnerViewModel, arg.Parameter));
            PrintFrameCommand = new FenterixUICommand(OnPrintFrame);
            NextFrameCommand = new FenterixUICommand(OnNextFrame);
            CurrentFrameToggleMaximizeCommand = new FenterixUICommand(ExecuteToggleCurrentFrameMaximizeCommand,
                CanExecuteToggleCurrentFrameMaximizeCommand);
            // CurrentMediaFrame is read when the command runs, not when it is built, so it always
            // targets whichever frame is current at that moment; can-execute is constant true, and
            // execution returns early when there is no current frame.
            CurrentFrameMaximizeCommand = new FenterixUICommand(() => ExecuteMaximizeSpecificFrame(new FenterixContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame)),
                    () => CanExecuteMaximizeSpecificFrame(new FenterixContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame)));
            // Enabled only when the current element is a media frame: with a placeholder current,
            // CurrentMediaFrame yields null and the command is disabled.
            CurrentFrameCloseCommand = new FenterixUICommand(() => ExecuteCloseSpecificFrame(new FenterixContextUICommandArg<ILightDeskElementViewModel>(CurrentMediaFrame)),
                    CanExecuteOnCurrentFrame);
            // Scaling works for both frames and placeholders, but is blocked while any frame is
            // maximized.
            CurrentFrameScaleCommand = new FenterixUICommand<double>(ExecuteCurrentElementScale, arg => CanExecuteOnCurrentElement() && !HasMaximizedFrame);
            SpecificFrameMaximizeCommand = new FenterixUICommand<FenterixContextUICommandArg<ILightDeskMediaFrameViewModel>>(
                ExecuteMaximizeSpecificFrame, CanExecuteMaximizeSpecificFrame);
            MaximizedFrameDemaximizeCommand =
                new FenterixUICommand(ExecuteResetMaximizedFrame, CanExecuteResetMaximizedFrame);
            // The double parameter is passed unchanged to the inner view model's RotateCommand.
            CurrentFrameRotateCommand = new FenterixUICommand<double>(RotateCurrentFrame, CanRotateCurrentFrame);
            SpecificFrameCloseCommand = new FenterixUICommand<FenterixContextUICommandArg<ILightDeskElementViewModel>>(
                ExecuteCloseSpecificFrame, CanExecuteCloseSpecificFrame);

            _propertyListener = new VelnoLin.Tools.Extensions.NotifyPropertyChanged.NotifyPropertyChangedTalkThroughListener();
            // The synchronizer receives the dispatcher context along with the construct function
            // and the error handler used when construction throws.
            _mediaFrameViewModelCollectionSynchronizer = new ObservableCollectionSynchronizer<object, ILightDeskElementViewModel>(ElementViewModelConstructFunc ,OnElementViewModelConstructException, dispatcherContext);
            // Read-only wrapper, so consumers see every change the synchronizer makes but cannot
            // add or remove elements themselves.
            MediaWorkspaceElementViewModels = new ReadOnlyObservableCollection<ILightDeskElementViewModel>(_mediaFrameViewModelCollectionSynchronizer.ObservableCollection);

            // Registers both context-menu builders with the frame factory's on-created hook, so
            // frames it creates get hide, unhide, swap and move entries.
            MediaFrameViewModelFactory.RegisterOnCreated(ConfigureFrameContextMenu);
            MediaFrameViewModelFactory.RegisterOnCreated(ConfigureMoveMediaContextMenu);
        }
        /// <summary>
        /// CurrentElementViewModelLock guards _currentElementViewModel; IsSwapOngoingLock guards
        /// the IsSwapOngoing flag across the threads used by the swap task chain.
        /// </summary>
        protected object CurrentElementViewModelLock { get; } = new object();
        protected object IsSwapOngoingLock { get; } = new object();

        /// <summary>
        /// Hides the base member; the getter is the current element cast to a frame, so it is null
        /// whenever a placeholder is current.
        /// </summary>
        protected new ILightDeskMediaFrameViewModel CurrentMediaFrame
        {
            get
            {
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel as ILightDeskMediaFrameViewModel;                    
                }
            }
            set
            {
                // The setter never writes the field: it writes the model's current frame, and the
                // listener attached in AttachToModel brings the change back through
                // UpdateCurrentElementByModel.
                if (value != null)
                {
                    // While a frame is maximized, selecting another frame is ignored so selection
                    // cannot move away from the maximized frame.
                    if(HasMaximizedFrame)
                        return;
                    // Only when switching to a different frame, IsSelected is cleared on every
                    // annotation of every frame in the model, so no annotation stays selected on a
                    // frame that is no longer current.
                    if (Model.CurrentMediaFrame != value.InnerViewModel.Model)
                        Model.MediaFrames.Select(frame => frame.Annotations).ForEach((annotations) => { annotations.ForEach((annotation) => { annotation.IsSelected = false; }); });
                    Model.CurrentMediaFrame = value.InnerViewModel.Model;                                            
                }
                else
                {
                    // The null branch has no maximized check, so clearing the current frame
                    // reaches the model even in maximized mode.
                    Model.CurrentMediaFrame = null;
                }
            }
        }

        protected PlaceholderViewModel CurrentPlaceholder
        {
            get
            {
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel as PlaceholderViewModel;
                }
            }
            // A null value clears the model's current placeholder through the null-conditional
            // access.
            set { Model.CurrentPlaceholder = value?.Model; }
        }

        protected IFenterixEventAggregator EventAggregator { get; }
        protected IUIDispatcherContext DispatcherContext { get; }
        protected ILoggerService LoggerService { get; }
        protected IMediaSessionManager MediaSessionManager { get; }
        protected IMediaEraserWorkflow MediaEraser { get; }
        protected IHideMediaWorkflow MediaHider { get; }
        protected IMoveMediaWorkflow MediaMover { get; }
        protected Func<LightDeskMediaFrameViewModel> OuterMediaFrameViewModelFactory { get; }
        protected Func<PlaceholderViewModel> PlaceholderViewModelFactory { get; }
        protected IUserInputController UserInputController { get; }
        protected IViewsetChangedBroker ViewsetChangedBroker { get; }
        protected IViewsetRepository ViewsetRepository { get; }
        protected IViewboxRenderStrategy ViewboxRenderStrategy { get; }
        protected IViewsetMutationService ViewsetMutationService { get; }
        protected double ZoomPriority { get; }
        /// <summary>
        /// Set on the background task in PerformSwappingTaskChain and cleared by OnDisposal or
        /// CleanUpSwapping; ShowSwappingView and the IsClosing handler read it.
        /// </summary>
        protected SwappingViewModel SwappingViewModel { get; set; }
        /// <summary>
        /// Written only under IsSwapOngoingLock; SwapImages sets it with a check-and-set so two
        /// swaps cannot start at once.
        /// </summary>
        protected bool IsSwapOngoing { get; set; }

        public ILightDeskElementViewModel CurrentElement
        {
            get
            {
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel;
                }
            }
            set
            {
                ILightDeskElementViewModel previous;
                // In maximized mode only frames are refused; a placeholder can still become
                // current.
                if (HasMaximizedFrame && value is ILightDeskMediaFrameViewModel) return;
                lock (CurrentElementViewModelLock)
                {
                    // Re-selecting the same element returns before any model write, z-order change
                    // or notification.
                    if (_currentElementViewModel == value) return;

                    _currentElementViewModel = value;
                    // Assigned after the field is updated, so previous holds the new element;
                    // UpdateCurrentElementZIndex below therefore lifts the newly current element
                    // above all others.
                    previous = _currentElementViewModel;
                }

                // Both setters run every time: the `as` cast yields null for the other kind, so
                // selecting a placeholder also sets the model's current frame to null, and the
                // reverse.
                CurrentPlaceholder = value as PlaceholderViewModel;
                CurrentMediaFrame = value as ILightDeskMediaFrameViewModel;

                // Renumbers to 1..n in the existing order, then the current element gets max+1;
                // for z values 3, 7, 9 with the 7 current, they become 1, 2, 3, and then the
                // current one becomes 4.
                RearrangeZIndices();
                UpdateCurrentElementZIndex(previous, MediaWorkspaceElementViewModels.ToList());
                RaisePropertyChanged(() => CurrentElement);
            }
        }

        public bool HasMaximizedFrame => _maximizedFrameViewModel != null;

        public double HorizontalScrollOffset
        {
            get => _horizontalScrollOffset;
            // ExecuteResetMaximizedFrame writes the saved scroll position back through this
            // setter, so the view scrolls back after demaximizing.
            set => CompareSetRaiseProperty(ref _horizontalScrollOffset, value, () => HorizontalScrollOffset);
        }

        /// <summary>
        ///     Sets the size of the lightdesk.
        /// </summary>
        public Size LightDeskSize
        {
            // Writes through to the model; the VisibleSize handler attached in AttachToModel then
            // resizes any maximized frame to match.
            set { Model.VisibleSize = value; }
            get { return Model.VisibleSize; }
        }

        public ILightDeskMediaFrameViewModel MaximizedFrame
        {
            get => _maximizedFrameViewModel;
            // Private: only UpdateMaximizedFrame assigns it, in response to the model's
            // MaximizedFrame.
            private set
            {
                // The extra callback raises HasMaximizedFrame together with MaximizedFrame, since
                // both derive from the same field.
                CompareSetRaiseProperty(ref _maximizedFrameViewModel, value, () =>
                                                                            {
                                                                                RaisePropertyChanged(() => HasMaximizedFrame);
                                                                            },
                    () => MaximizedFrame);

                // Runs on every assignment, even an unchanged one: exactly the matching frame gets
                // IsMaximized, and all frames get IsParentInMaximizedMode whenever any frame is
                // maximized.
                MediaWorkspaceElementViewModels.ToList().OfType<ILightDeskMediaFrameViewModel>().ForEach(
                    (item) =>
                    {
                        item.IsMaximized = value == item;
                        item.IsParentInMaximizedMode = value != null;
                    });
            }
        }

        public ReadOnlyObservableCollection<ILightDeskElementViewModel> MediaWorkspaceElementViewModels { get; }

        public double VerticalScrollOffset
        {
            get => _verticalScrollOffset;
            set => CompareSetRaiseProperty(ref _verticalScrollOffset, value, () => VerticalScrollOffset);
        }

        public IObservable<IRequest> ViewRequests => _viewRequests;

        public IFenterixUICommand NextFrameCommand { get; private set; }
        public IFenterixUICommand PrintFrameCommand { get; private set; }
        public IFenterixUICommand<FenterixContextUICommandArg<ILightDeskMediaFrameViewModel>> SpecificFrameMaximizeCommand { get; }
        public IFenterixUICommand MaximizedFrameDemaximizeCommand { get; }
        public IFenterixUICommand CurrentFrameToggleMaximizeCommand { get; private set; }
        public IFenterixUICommand<FenterixContextUICommandArg<ILightDeskElementViewModel>> SpecificFrameCloseCommand { get; }

        #region ILightDeskWorkspaceViewModel Members

        /// <summary>
        /// Exposes the typed change-view command through the base class's untyped ICommand
        /// property.
        /// </summary>
        public override ICommand ChangeMediaViewCommand
        {
            get { return _changeMediaViewCommand; }
        }

        public IFenterixUICommand CurrentFrameMaximizeCommand { get; private set; }
        public IFenterixUICommand CurrentFrameCloseCommand { get; private set; }
        public IFenterixUICommand<double> CurrentFrameScaleCommand { get; private set; }
        public IFenterixUICommand<double> CurrentFrameRotateCommand { get; private set; }

        public ICommand RemoveSelectedMeasurementCommand { get; private set; }

        #endregion

        /// <summary>
        /// Delegates to the model, passing the inner frame's model and the target type.
        /// </summary>
        protected override bool CanExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            return Model.CanChangeMediaFrame(frame.Model, toType);
        }

        protected override void ExecuteChangeView(IMediaFrameViewModelVolProjection frame, MFType toType)
        {
            Model.ChangeMediaFrame(frame.Model, toType);
        }

        /// <summary>
        /// The viewset scan order argument is ignored; a missing model yields false, while a null
        /// frame view model passes null on to the model.
        /// </summary>
        protected override bool IsFrameInFmxMode(IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
        {
            return Model?.IsFrameInViewsetMode(frameViewModel?.Model)
                   ?? false;
        }

        /// <summary>
        /// Same shape as IsFrameInFmxMode: the model answers, and the scan order argument is
        /// ignored.
        /// </summary>
        protected override bool CanFramePerformFmxRetake(IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
        {
            return Model?.CanFramePerformViewsetRetake(frameViewModel?.Model)
                   ?? false;
        }

        /// <summary>
        /// Always true, so maximize is enabled even without a frame; ExecuteMaximizeSpecificFrame
        /// returns early on a null SourceContext.
        /// </summary>
        private static bool CanExecuteMaximizeSpecificFrame(FenterixContextUICommandArg<ILightDeskMediaFrameViewModel> e)
        {
            return true;
        }

        protected override void ModelChanged(ILightDeskWorkspaceModel oldModel, ILightDeskWorkspaceModel newModel)
        {
            // Order matters: the element list is synchronized before the current and maximized
            // frames are resolved, because both look their view models up in that list.
            base.ModelChanged(oldModel, newModel);

            if (oldModel != null)
                _propertyListener.Detach(oldModel);

            // With no new model, only the detach happens; the element list and current element are
            // not touched here.
            if (newModel == null)
                return;

            AttachToModel(newModel);
            _mediaFrameViewModelCollectionSynchronizer.Synchronize(newModel.GetItems());

            // Prefers the current frame over the current placeholder; the cast to IIdentifyable
            // lets the ?? operator combine the two model types.
            var current = (IIdentifyable) newModel.CurrentMediaFrame ?? newModel.CurrentPlaceholder;
            UpdateCurrentElementByModel(current);
            UpdateMaximizedFrame();
        }

        private void AttachToModel(ILightDeskWorkspaceModel model)
        {
            model.InvokeOnInstanceIfNotNull(instance =>
            {
                // Attach to model for property changes
                _propertyListener.Attach(instance, property => property.MediaFrames, () => { _mediaFrameViewModelCollectionSynchronizer.Synchronize(instance.GetItems()); });
                // Any change to frames or placeholders resynchronizes the whole item list, not
                // only the changed kind.
                _propertyListener.Attach(instance, property => property.Placeholders, () => { _mediaFrameViewModelCollectionSynchronizer.Synchronize(instance.GetItems()); });
                // Current frame and placeholder changes are mapped back to view models; a null
                // from either is resolved in UpdateCurrentElementByModel against the other.
                _propertyListener.Attach(instance, property => property.CurrentMediaFrame, () => UpdateCurrentElementByModel(instance.CurrentMediaFrame));
                _propertyListener.Attach(instance, property => property.CurrentPlaceholder, () => UpdateCurrentElementByModel(instance.CurrentPlaceholder));
                _propertyListener.Attach(instance, property => property.MaximizedFrame, UpdateMaximizedFrame);
                // When the viewport size changes, a maximized frame is resized to the viewport; if
                // its region of interest is then smaller in both width and height (600×400 in a
                // 1200×800 viewport), it is zoomed to fit that region, while a 1300×400 region is
                // left as is.
                _propertyListener.Attach(instance, property => property.VisibleSize, () =>
                {
                    MaximizedFrame.InvokeOnInstanceIfNotNull(frameViewModel =>
                    {
                        var frame = frameViewModel.InnerViewModel.Model;
                        frame.Height = instance.VisibleSize.Height;
                        frame.Width = instance.VisibleSize.Width;
                        //Check if image is smaller than viewport
                        var visualizationInfo = frame.TryGetVisualizationInfo();

                        if ((visualizationInfo.Roi.Width < instance.VisibleSize.Width) &&
                            (visualizationInfo.Roi.Height < instance.VisibleSize.Height))
                        {
                            frame.Adapt(FrameAdaptMode.ZoomToFitRoi);
                        }
                    });
                });
                // Closing the workspace cancels an open swapping dialog through its Cancel
                // command.
                _propertyListener.Attach(instance, property => property.IsClosing, () => 
                {
                    SwappingViewModel?.Cancel.Execute(null);
                });
            });
        }

        /// <summary>
        /// Has side effects: for frames it writes IsCloseable and, when objected, DisabledToolTip.
        /// Placeholders are closeable only while still in the model's Placeholders; any other or
        /// null SourceContext returns true.
        /// </summary>
        private bool CanExecuteCloseSpecificFrame(FenterixContextUICommandArg<ILightDeskElementViewModel> e)
        {
            var placeholderToRemove = e.SourceContext as PlaceholderViewModel;

            if (placeholderToRemove != null)
            {
                return Model
                    .Placeholders
                    .Contains(placeholderToRemove.Model);
            }

            var senderViewModel = e.SourceContext as ILightDeskMediaFrameViewModel;

            if (senderViewModel == null)
                return true;

            // A null result means no query ran, so the frame's existing IsCloseable value is used
            // without being recalculated.
            var objections = Model.CanRemoveQuery(new[] { senderViewModel.InnerViewModel.Model });

            // no query => no objection
            if (objections == null)
                return MediaWorkspaceElementViewModels.Any(it => it == senderViewModel) && senderViewModel.IsCloseable;

            // Materializes the objections once so IsObjected and FirstOrDefault do not enumerate
            // the query twice.
            var queryObjections = objections as QueryObjection[] ?? objections.ToArray();
            senderViewModel.IsCloseable = !queryObjections.IsObjected();

            if (senderViewModel.IsCloseable) return MediaWorkspaceElementViewModels.Any(it => it == senderViewModel) && senderViewModel.IsCloseable;

            // The tooltip comes from the first entry of the query result.
            var firstObjection = queryObjections.FirstOrDefault();
            senderViewModel.DisabledToolTip = firstObjection?.Description;

            return MediaWorkspaceElementViewModels.Any(it => it == senderViewModel) && senderViewModel.IsCloseable;
        }

        private bool CanExecuteOnCurrentElement()
        {
            return (CurrentElement != null);
        }

        private bool CanExecuteOnCurrentFrame()
        {
            return (CurrentMediaFrame != null);
        }

        private bool CanExecuteResetMaximizedFrame()
        {
            return HasMaximizedFrame;
        }

        /// <summary>
        /// When no frame is maximized and there is no current frame, both sides are null, so the
        /// demaximize branch is chosen and the command is disabled.
        /// </summary>
        private bool CanExecuteToggleCurrentFrameMaximizeCommand()
        {
            if (MaximizedFrame == CurrentMediaFrame)
                return CanExecuteResetMaximizedFrame();

            return CanExecuteMaximizeSpecificFrame(new FenterixContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame));

        }

        private bool CanRotateCurrentFrame(double arg)
        {
            // Requires a current frame whose inner view model implements IRotatableViewAspect and
            // whose RotateCommand accepts the argument; no current frame gives false through the
            // null-conditional.
            return CurrentMediaFrame?.InnerViewModel is IRotatableViewAspect &&
                   CurrentMediaFrame.InnerViewModel.InvokeIfTypeIs<IRotatableViewAspect, bool>(target => target.RotateCommand.CanExecute(arg));
        }

        /// <summary>
        /// Context-menu variant that also refuses while a swap is already running.
        /// </summary>
        private bool CanSwapImages(IMediaFrameViewModel frame)
        {
            return CanSwapImages(frame, false, out IScanModel scanModel);
        }

        /// <summary>
        /// Allowed only when no swap runs (unless ignored), no frame is maximized, the model finds
        /// a viewset scan model for the frame, and no other open light desk in the current media
        /// session has that viewset open. scanModel is null on the early refusals, but may be set
        /// even when the final check fails.
        /// </summary>
        private bool CanSwapImages(IMediaFrameViewModel frame, bool ignoreIsSwapOngoing, out IScanModel scanModel)
        {
            if (!ignoreIsSwapOngoing && IsSwapOngoing)
            {
                scanModel = null;
                return false;
            }
            if(MaximizedFrame != null)
            {
                scanModel = null;
                return false;
            }
            var model = Model;
            scanModel = model?.TryGetViewsetScanModel(frame?.Model);
            var viewsetScanModel = scanModel;

            // This workspace's own model is excluded, so the viewset being open here does not
            // block the swap.
            return viewsetScanModel != null
                && !MediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces.OfType<ILightDeskWorkspaceModel>().
                        Where(lightDesk => lightDesk != model).Any(lightDesk => lightDesk.IsViewsetOpened(viewsetScanModel));
        }

        /// <summary>
        /// Resets the same state as OnDisposal in PerformSwappingTaskChain, but has nothing to
        /// dispose; the flag is cleared under its lock.
        /// </summary>
        private void CleanUpSwapping()
        {
            SwappingViewModel = null;

            if (Model != null)
                Model.IsOverlayInUse = false;
            lock (IsSwapOngoingLock)
            {
                IsSwapOngoing = false;
            }
        }

        /// <summary>
        /// Last link of the swap chain: it disposes the progress input lock in every case, and
        /// cleans up only when ShowSwappingView itself was canceled or faulted. A failure in
        /// building the view model is handled inside ShowSwappingView, which then completes
        /// normally.
        /// </summary>
        private void CloseCurrentDisposable(Task previousTask, IDisposable disposable)
        {
            if (previousTask.IsCanceled || previousTask.IsFaulted)
                CleanUpSwapping();

            if (disposable != null)
                disposable.Dispose();
        }

        /// <summary>
        /// The hide and unhide entries carry complementary final predicates on MediaRoot.IsHidden;
        /// the swap entry's final predicate is constant true, and its enablement comes from
        /// CanSwapImages.
        /// </summary>
        private void ConfigureFrameContextMenu(IMediaFrameViewModel frame)
        {
            frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.HideMediaContextMenu, Resources.HideMediaContextMenu,
                () => MediaHider.HideMedia(frame.Model.MediaRoot, false),
                () => !MediaHider.CanHideMedia(frame.Model.MediaRoot).IsRejected(),
                Resources.HideMediaContextMenuTooltip,
                "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconHideMedia.png",
                (string)null,
                (Func<bool>)null,
                Resources.DisabledHideMediaContextMenuTooltip,
                () => !frame.Model.MediaRoot.IsHidden));

            frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.UnHideMediaContextMenu, Resources.UnHideMediaContextMenu,
                () => MediaHider.UnHideMedia(frame.Model.MediaRoot),
                () => !MediaHider.CanUnHideMedia(frame.Model.MediaRoot).IsRejected(),
                Resources.UnHideMediaContextMenu,
                "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconVisible.png",
                (string)null,
                (Func<bool>)null,
                (string)null,
                () => frame.Model.MediaRoot.IsHidden));

            frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.SwapImagesContextMenu, Resources.SwapImagesContextMenu,
                () => SwapImages(frame),
                () => CanSwapImages(frame),
                Resources.SwapImagesContextMenuTooltip,
                "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconResetAll.png",
                (string)null,
                (Func<bool>)null,
                Resources.DisabledSwapImagesContextMenuTooltip,
                () => true));
        }

        /// <summary>
        /// Delegates to the base class's CreateMoveMediaContextMenu with this workspace's move
        /// workflow.
        /// </summary>
        private void ConfigureMoveMediaContextMenu(IMediaFrameViewModel frame)
        {
            CreateMoveMediaContextMenu(MediaMover, frame);
        }

        /// <summary>
        /// Frames get an inner view model from the frame factory wrapped in an outer light-desk
        /// view model; placeholders get a view model from their factory. Any other type throws, and
        /// the synchronizer was given OnElementViewModelConstructException for failures.
        /// </summary>
        private ILightDeskElementViewModel ElementViewModelConstructFunc(object model)
        {
            if (model is IMediaFrameModel frameModel)
            {
                var innerViewModel = MediaFrameViewModelFactory.CreateViewModel(frameModel);
                var outerViewModel = OuterMediaFrameViewModelFactory();
                outerViewModel.InnerViewModel = innerViewModel;

                // A blank title is filled in: volumes get the MFType text, a space and the
                // creation timestamp in the current UI culture; other media get the timestamp
                // alone.
                if (string.IsNullOrWhiteSpace(innerViewModel.Title))
                {
                    if (innerViewModel.Model.MediaRoot is VolumeModel)
                    {
                        innerViewModel.Title =
                            innerViewModel.Model.GetMFType().ToTextResource()
                            + " "
                            + frameModel.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
                    }
                    else
                    {
                        innerViewModel.Title = frameModel.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
                    }
                }

                // Every frame built here gets a zoom interactor prioritized with ZoomPriority.
                innerViewModel.AddInteractor(frame => new InteractorZoom(new PriorityInfo(ZoomPriority), frame, null));

                return outerViewModel;
            }

            if (model is PlaceholderModel placeholderModel)
            {
                var viewModel =
                    PlaceholderViewModelFactory();
                viewModel.Model = placeholderModel;

                return viewModel;
            }

            throw new VelnoLin.Tools.Exceptions.FenterixInvalidTypeException("Type of Model is not recognized:" + model.GetType());
        }

        private void OnElementViewModelConstructException(object model, Exception e)
        {
            // A frame that fails to build is logged, reported to the user with its name, category
            // and the exception message, and then removed from the model so it does not remain
            // without a view model.
            if (model is IMediaFrameModel frameModel)
            {
                Logger.Error("Exception building view model for " + frameModel.Guid, e);
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                    new ConfirmMessage(
                        string.Format(CultureInfo.InvariantCulture, Resources.ErrDisplayingMedia, frameModel.MediaRoot.Name, frameModel.MediaRoot.MediaDescriptor.Category, e.Message)));

                Model.Remove(new[] { frameModel });
            }
            else
            {
                // Non-frame models are only logged; nothing is removed.
                Logger.Error("Exception building view model for " + model, e);
            }
        }

        /// <summary>
        /// Closing while a frame is maximized first demaximizes, restoring the saved scroll
        /// position, before the element is removed. Elements that are neither placeholder nor frame
        /// are ignored.
        /// </summary>
        private void ExecuteCloseSpecificFrame(FenterixContextUICommandArg<ILightDeskElementViewModel> e)
        {
            // a maximized frame gets closed
            if (MaximizedFrame != null)
                ExecuteResetMaximizedFrame();

            var placeholderToRemove = e.SourceContext as PlaceholderViewModel;

            if (placeholderToRemove != null)
            {
                Model.Remove(new[] { placeholderToRemove.Model });
            }
            else
            {
                var senderViewModel = e.SourceContext as ILightDeskMediaFrameViewModel;

                if (senderViewModel != null)
                {
                    Model.Remove(new[] { senderViewModel.InnerViewModel.Model });
                }
            }
        }

        /// <summary>
        /// Dispatches on the current element's type; with no current element, no case matches and
        /// nothing happens.
        /// </summary>
        private void ExecuteCurrentElementScale(double param)
        {
            switch (CurrentElement)
            {
                case ILightDeskMediaFrameViewModel frame:
                    Model.ScaleFrame(frame.InnerViewModel.Model, param);
                    break;
                case PlaceholderViewModel placeholder:
                    Model.ScalePlaceholder(placeholder.Model, param);
                    break;
            }
        }

        /// <summary>
        /// The scroll position is saved before the model is told to maximize; maximizing again
        /// while already maximized overwrites the saved position.
        /// </summary>
        private void ExecuteMaximizeSpecificFrame(
            FenterixContextUICommandArg<ILightDeskMediaFrameViewModel> e)
        {
            var frameViewModel = e.SourceContext;

            if (frameViewModel == null)
                return;

            // Save Scroll Position to restore it after demaximizing a frame.
            _scrollPositionBeforeMaximize = new Point(_horizontalScrollOffset,_verticalScrollOffset);
            Model.MaximizeFrame(frameViewModel.InnerViewModel.Model);
            // Places the maximized frame at the current scroll offsets, so it covers the visible
            // area starting at its top-left corner.
            frameViewModel.InnerViewModel.Model.InvokeOnInstanceIfNotNull(model =>
            {
                model.X = HorizontalScrollOffset;
                model.Y = VerticalScrollOffset;
            });
        }

        /// <summary>
        /// The model change reaches MaximizedFrame through the listener; this method only clears
        /// the model's maximized frame and restores the scroll offsets.
        /// </summary>
        private void ExecuteResetMaximizedFrame()
        {
            Model.MaximizeFrame(null);
            HorizontalScrollOffset = _scrollPositionBeforeMaximize.X;
            VerticalScrollOffset = _scrollPositionBeforeMaximize.Y;
        }

        private void ExecuteToggleCurrentFrameMaximizeCommand()
        {
            // Toggling the frame that is already maximized demaximizes it; any other current frame
            // is maximized instead.
            if (MaximizedFrame == CurrentMediaFrame)
            {
                if (CanExecuteResetMaximizedFrame())
                    ExecuteResetMaximizedFrame();
            }
            else
            {
                ExecuteMaximizeSpecificFrame(
                    new FenterixContextUICommandArg<ILightDeskMediaFrameViewModel>(
                        CurrentMediaFrame));
            }
        }

        /// <summary>
        /// Prints only the maximized frame when there is one, otherwise the whole workspace model.
        /// </summary>
        private void OnPrintFrame()
        {
            if (Model.MaximizedFrame != null)
            {
                PrintWorkflow.Start(Model.MaximizedFrame);
            }
            else
            {
                PrintWorkflow.Start(Model);
            }
        }

        public void Add(IEnumerable<IMediaSummaryContainer> media)
        {
            TryDoAdd(()=> Model.Add(media));
        }

        public void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor)
        {
            TryDoAdd(()=> Model.Add(media, anchor, centeredAnchor));
        }

        /// <summary>
        /// Insufficient memory gives a warning plus a user message; a media lock failure is only
        /// logged as a warning; any other FenterixBaseException is logged and shown. Other
        /// exception types propagate to the caller.
        /// </summary>
        private void TryDoAdd(Action addAction)
        {
            try
            {
                addAction.Invoke();
            }
            catch (FenterixInsufficientMemoryException e)
            {
                Logger.Warn("Not enough memory available to display the selected media item(s).", e);
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new NotEnoughMemoryToOpenMediaMessage());
            }
            catch (FenterixLockMediaException e)
            {
                Logger.Warn("Could not lock media.", e);
            }
            catch (FenterixBaseException e)
            {
                Logger.ErrorFormat("Couldn't construct media frames for media base models: {0}.", e);
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                    new ConfirmMessage(string.Format(BasicResources.CouldNotAddMediaToWorkspace, e.Message)));
            }
        }

        /// <summary>
        /// Pure pass-through to the model; no exceptions are caught here, unlike Add.
        /// </summary>
        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            return Model.CanAdd(items);
        }

        /// <summary>
        /// Cycles through elements in list order and wraps: with three elements and the current at
        /// index 2, the next is index 0. A missing current element selects the first, and an empty
        /// list sets null. Assignment goes through CurrentElement, so frames are skipped while one
        /// is maximized.
        /// </summary>
        private void OnNextFrame()
        {
            var allElements = MediaWorkspaceElementViewModels.ToList();

            var currentIndex = allElements.IndexOf(CurrentElement);
            if (currentIndex < 0 || allElements.Count - 1 == currentIndex)
                CurrentElement = allElements.FirstOrDefault();
            else
                CurrentElement = allElements[currentIndex + 1];
        }

        /// <summary>
        /// Compacts z values to 1..n while keeping their order; OrderBy is stable, so for z values
        /// 5, 5, 2 the 2 becomes 1 and the two 5s become 2 and 3 in list order.
        /// </summary>
        private void RearrangeZIndices()
        {
            var index = 0;
            foreach (var item in MediaWorkspaceElementViewModels.ToList().OrderBy(item => item.ZIndex))
            {
                item.ZIndex = ++index;
            }
        }

        /// <summary>
        /// Precondition: a current frame exists, as CanRotateCurrentFrame requires; the call goes
        /// only to inner view models implementing IRotatableViewAspect.
        /// </summary>
        private void RotateCurrentFrame(double param)
        {
            CurrentMediaFrame.InnerViewModel.InvokeIfTypeIs<IRotatableViewAspect>(target => target.RotateCommand.Execute(param));
        }

        /// <summary>
        /// Second link of the swap chain. A failed or canceled build is cleaned up here; otherwise
        /// the modal view is created on the dispatcher, and the disposal handle for the modal
        /// screen is stored on the swapping view model so closing it can release the screen.
        /// </summary>
        private void ShowSwappingView(Task previousTask)
        {
            if (previousTask.IsCanceled || previousTask.IsFaulted)
            {
                CleanUpSwapping();
                return;
            }

            DispatcherContext.BeginInvoke(() =>
            {
                UserInputController.Lock(modalScreenDisposal =>
                {
                    var viewModel = SwappingViewModel;

                    if (viewModel != null)
                        viewModel.Disposable = modalScreenDisposal;

                    return new SwappingView(viewModel);
                }, true, false);
            });
        }

        /// <summary>
        /// Check-and-set under the lock, so of two concurrent calls only one proceeds.
        /// CanSwapImages is then called with ignoreIsSwapOngoing true, because this call has
        /// already set the flag itself.
        /// </summary>
        private void SwapImages(IMediaFrameViewModel frame)
        {
            lock (IsSwapOngoingLock)
            {
                // Swapping in progress
                if (IsSwapOngoing) return;
                IsSwapOngoing = true;
            }

            var canSwapImages = CanSwapImages(frame, true, out var scanModel);

            // A refusal resets the flag that was just set, so later swaps are not blocked.
            if (!canSwapImages)
            {
                lock (IsSwapOngoingLock)
                {
                    IsSwapOngoing = false;
                }

                return;
            }

            // If building the chain throws, the inner catch releases the input lock and the outer
            // catch resets swap state, logs and rethrows. On success, the lock is released later
            // by CloseCurrentDisposable.
            try
            {
                Model.IsOverlayInUse = true;
                var userInputDisposable = UserInputController.LockWithProgress();

                try
                {
                    PerformSwappingTaskChain(frame, scanModel, userInputDisposable);
                }
                catch
                {
                    userInputDisposable.Dispose();
                    throw;
                }
            }
            catch (Exception e)
            {
                CleanUpSwapping();
                Logger.ErrorFormat("While creating and loading the swapping interface, an exception occurred. See exception for details.", e);
                throw;
            }

        }

        /// <summary>
        /// The swapping view model is built on a task. Its disposal callback disposes what it is
        /// given and resets the overlay and swap flag; its viewset callback forwards changes to the
        /// broker. A missing frame, model or media root yields Guid.Empty.
        /// </summary>
        private void PerformSwappingTaskChain(IMediaFrameViewModel frame, IScanModel scanModel, IDisposable userInputDisposable)
        {
            void OnDisposal(IDisposable disposable)
            {
                SwappingViewModel = null;

                if (disposable != null)
                    disposable.Dispose();

                Model.IsOverlayInUse = false;
                lock (IsSwapOngoingLock)
                {
                    IsSwapOngoing = false;
                }
            }
            void OnViewsetChanged(ViewsetChangedPayload viewsetChangedPayload)
            {
                ViewsetChangedBroker.Signal(viewsetChangedPayload);
            }

            var problemsWorkspaceViewModel = new Task(() =>
                SwappingViewModel = new SwappingViewModel(
                    OnDisposal,
                    OnViewsetChanged,
                    UserInputController,
                    LoggerService,
                    ViewsetRepository,
                    ViewboxRenderStrategy,
                    ViewsetMutationService,
                    scanModel,
                    frame?.Model?.MediaRoot?.Guid ?? Guid.Empty
                )
            );

            // Continuations are attached before Start; each receives the previous task, so
            // CloseCurrentDisposable runs even if ShowSwappingView faults.
            problemsWorkspaceViewModel.ContinueWith(ShowSwappingView).ContinueWith(task => CloseCurrentDisposable(task, userInputDisposable));
            problemsWorkspaceViewModel.Start();
        }

        /// <summary>
        /// A missing model or maximized frame detaches the listener from the previous frame's inner
        /// view model and clears MaximizedFrame. Otherwise the wrapping view model is looked up
        /// only when the model's frame differs from the current one; a frame not yet in the list
        /// yields null.
        /// </summary>
        private void UpdateMaximizedFrame()
        {
            var maximizedModel = Model?.MaximizedFrame;

            if (maximizedModel == null)
            {
                MaximizedFrame.InvokeOnInstanceIfNotNull(item =>
                {
                    // detach from previous frame
                    _propertyListener.Detach(item.InnerViewModel);
                });
                MaximizedFrame = null;
            }
            else if (MaximizedFrame == null || maximizedModel != MaximizedFrame?.InnerViewModel?.Model)
            {
                MaximizedFrame =
                    MediaWorkspaceElementViewModels.ToList().OfType<ILightDeskMediaFrameViewModel>().FirstOrDefault(
                        item => item?.InnerViewModel?.Model == maximizedModel);
            }
        }

        /// <summary>
        /// Writes the field directly rather than through the CurrentElement setter, so no model
        /// write goes back out and the maximized-mode guard does not apply. The new current element
        /// is then raised above all others.
        /// </summary>
        private void PerformUpdateCurrentElementByModel(ILightDeskElementViewModel current)
        {
            var raisePropertyChanged = false;

            lock (CurrentElementViewModelLock)
            {
                if (current == _currentElementViewModel) return;

                _currentElementViewModel = current;
                raisePropertyChanged = true;
            }

            if (!raisePropertyChanged)
                return;

            RaisePropertyChanged(() => CurrentElement);
            UpdateCurrentElementZIndex(current, MediaWorkspaceElementViewModels.ToList());
        }

        /// <summary>
        /// Every call first renumbers all z values; a null current element is cleared only if the
        /// model has neither a current frame nor a current placeholder.
        /// </summary>
        private void UpdateCurrentElementByModel(IIdentifyable current)
        {
            var lightDesk = Model;
            var allViewModels = MediaWorkspaceElementViewModels.ToList();

            UpdateZIndices(allViewModels);

            // Selecting a placeholder also sets the model's current frame to null; this check
            // keeps the placeholder current when that null arrives through the CurrentMediaFrame
            // handler.
            if (current == null)
            {
                if (lightDesk?.CurrentMediaFrame == null && lightDesk?.CurrentPlaceholder == null)
                {
                    PerformUpdateCurrentElementByModel(null);
                }
            }

            // Matches a frame by its inner view model's model and a placeholder by its model; if
            // the element is not in the list yet, the current element stays as it was.
            var currentViewModel =
                allViewModels.FirstOrDefault(
                    viewModel =>
                        current != null && (
                        (viewModel as ILightDeskMediaFrameViewModel)?.InnerViewModel.Model == current ||
                        (viewModel as PlaceholderViewModel)?.Model == current));

            if (currentViewModel != null)
            {
                PerformUpdateCurrentElementByModel(currentViewModel);
            }
        }

        /// <summary>
        /// Forwards to the model; nothing in this class is updated directly.
        /// </summary>
        public void ElementEdited()
        {
            Model.ElementEdited();
        }

        /// <summary>
        /// Sets the element to the current maximum plus one, saturating at int.MaxValue; for z
        /// values 1, 2, 3 the element gets 4, even if it already held 3, and an empty list gives 1.
        /// </summary>
        private static void UpdateCurrentElementZIndex(ILightDeskElementViewModel current,
            IReadOnlyList<ILightDeskElementViewModel> all)
        {
            if (current == null) return;

            var maxValue = all.Any() ? all.Max(item => item.ZIndex) : 0;
            current.ZIndex = int.MaxValue == maxValue ? maxValue : maxValue + 1;
        }

        /// <summary>
        /// Elements with positive z keep their relative order at the bottom of the renumbering.
        /// Unnumbered placeholders follow, then unnumbered frames, giving 1..n. For frame A at 0,
        /// placeholder P at 0 and frame B at 2, B becomes 1, P 2 and A 3.
        /// </summary>
        private static void UpdateZIndices(IReadOnlyList<ILightDeskElementViewModel> elements)
        {
            var positiveList = elements.Where(item => item.ZIndex > 0).OrderBy(item => item.ZIndex).ToList();

            var zeroOrNegative = elements.Where(item => !positiveList.Contains(item)).ToList();

            // Elements with non-positive z that are neither frames nor placeholders are left out,
            // so they keep their z value.
            var zeroOrNegativeMediaFrame = zeroOrNegative.Where(item => item is ILightDeskMediaFrameViewModel).ToList();

            var zeroOrNegativePlaceholder = zeroOrNegative.Where(item => item is PlaceholderViewModel).ToList();

            var index = 0;

            // Placeholders are always "behind" the media frames
            var enumerable = positiveList.Concat(zeroOrNegativePlaceholder).Concat(zeroOrNegativeMediaFrame);

            foreach (var item in enumerable)
            {
                item.ZIndex = ++index;
            }
        }

        /// <summary>
        ///     Move an element to a specific position and update the model.
        /// </summary>
        public void MoveElement(ILightDeskElementViewModel element, double x, double y)
        {
            // Only the concrete LightDeskMediaFrameViewModel is recognised as a frame here; both
            // checks are independent, and elements matching neither are ignored.
            if ((element as LightDeskMediaFrameViewModel)?.InnerViewModel?.Model != null)
            {
                Model.SetFramePosition(
                    ((LightDeskMediaFrameViewModel)element).InnerViewModel.Model
                    , x, y);
            }
            if ((element as PlaceholderViewModel)?.Model != null)
            {
                Model.SetPlaceholderPosition(((PlaceholderViewModel)element).Model
                    , x, y);
            }
        }

        #region ILightDeskWorkspaceViewModel Members

        /// <summary>
        /// Explicit interface members that expose the base class's pan and zoom commands under this
        /// interface.
        /// </summary>
        IFenterixUICommand<Vector> ILightDeskWorkspaceViewModel.CurrentFramePanCommand => CurrentFramePanCommand;

        IFenterixUICommand<double> ILightDeskWorkspaceViewModel.CurrentFrameZoomCommand => CurrentFrameZoomCommand;

        #endregion
    }
}
