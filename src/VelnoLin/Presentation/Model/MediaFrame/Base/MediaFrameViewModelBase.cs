/*
 * View model for one media frame that wraps an IMediaFrameModel. Most display properties
 * (brightness, contrast, gamma, zoom, panning, position and size) are read from and written to the
 * model directly, and the model's change notifications are re-raised under the same names through
 * a talk-through listener. Assigning Model does four things: it detaches from the previous model,
 * builds new selection and interaction controllers, mirrors the model's annotations into a
 * read-only collection, and attaches the forwarding listeners. Model must be assigned before any
 * interactor, device or input-event method is called, because the interaction controller is
 * created only then. Input events reach that controller only while InteractionActive is true.
 */
namespace VelnoLin.Presentation.Model.MediaFrame.Base
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
    using VelnoLin.Business.MediaManagement.Contracts.Filters;
    using VelnoLin.Business.MediaManagement.Contracts.Interaction;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Infrastructure;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Contracts.ContextMenu;
    using VelnoLin.Presentation.Common.Cursors;
    using VelnoLin.Presentation.Common.InputEvents;
    using VelnoLin.Presentation.Model.Contracts;
    using VelnoLin.Presentation.Model.Contracts.Input;
    using VelnoLin.Presentation.Model.Contracts.MediaFrame;
    using VelnoLin.Presentation.Model.Interaction;
    using VelnoLin.Presentation.Model.Selection;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using VelnoLin.Tools.Extensions.Progress.Contracts;
    using VelnoLin.Tools.Tasks;
    using VelnoLin.Tools.Types;
    using RangeWithDefault = VelnoLin.Tools.Types.RangeWithDefault<double>;

    public abstract class MediaFrameViewModelBase : ViewModelBase, IMediaFrameViewModel
    {
        #region Fields & Constants

        /// <summary>
        /// Shared by all instances and incremented once per construction, so each instance gets its
        /// own number for logging and ToString.
        /// </summary>
        private static int _instanceCount;

        /// <summary>
        /// Read once from the site manager at construction and passed to ToLocalizedCsv when
        /// AnatomicRegionString is built.
        /// </summary>
        private readonly bool _isDentalChartFDI;

        /// <summary>
        /// Mirrors the model's annotations into a local observable collection. The selector is the
        /// identity, so the collection holds the model's own annotation instances.
        /// </summary>
        private readonly ObservableCollectionSynchronizer<IAnnotationModel, IAnnotationModel>
            _annotationCollectionSynchronizer;

        private readonly int _instanceNo;

        /// <summary>
        /// Kept apart from the talk-through listener so that the HasFinding subscription can be
        /// moved whenever the model's MediaRoot is replaced.
        /// </summary>
        private readonly INotifyPropertyChangedListener _mediaRootPropertyChangedListener;

        /// <summary>
        /// for MediaFrameModel events and mediaFrameModel event forwarding
        /// </summary>
        private readonly INotifyPropertyChangedTalkThroughListener _notifyPropertyChangedTalkThroughListener;

        /// <summary>
        /// progress manager injected via DI
        /// </summary>
        private readonly IFilterProgressManager _filterProgressManager;

        /// <summary>
        /// Held only on the view model and not forwarded to the model.
        /// </summary>
        private Point _focusPointInCanvas;

        /// <summary>
        /// Gates ProcessEvent, and is one of the inputs to InteractionCursor.
        /// </summary>
        private bool _interactionActive;

        /// <summary>
        /// Null until Model is first assigned non-null, and rebuilt on every later non-null
        /// assignment.
        /// </summary>
        private InteractionController _interactors;

        private IMediaFrameModel _model;

        private bool _sceneInteractorIsResponsible;

        private SelectionController _selectionController;

        private FaultState _state;

        private string _title;

        #endregion

        #region Constructors and Destructors

        protected MediaFrameViewModelBase(MediaFrameViewModelBaseDIArgs diArgs)
        {
            // Interlocked makes concurrent constructions get distinct numbers; the first instance
            // gets 1.
            _instanceNo = Interlocked.Increment(ref _instanceCount);
            // The factory is invoked so that each view model owns its own media-root listener.
            _mediaRootPropertyChangedListener = diArgs.NotifyPropertyChangedListenerFactory.Invoke();
            _notifyPropertyChangedTalkThroughListener = diArgs.NotifyPropertyChangedTalkThroughListener;
            Logger = diArgs.LoggerService.GetLogger(GetType());
            _filterProgressManager = diArgs.FilterProgressManager;

            _annotationCollectionSynchronizer =
                new ObservableCollectionSynchronizer<IAnnotationModel, IAnnotationModel>(annotation => annotation,
                    OnAnnotationViewModelConstructException);
            // Consumers can observe but not modify this collection; its contents change only
            // through the synchronizer.
            Annotations = new ReadOnlyObservableCollection<IAnnotationModel>(_annotationCollectionSynchronizer.ObservableCollection);
            State = FaultState.Valid();
            ContextMenuConfig = new ContextMenuConfig();
            Logger.Debug("MediaFrameViewModel created: " + _instanceNo);
            _isDentalChartFDI = diArgs.SiteManager.IsDentalChartFDI;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Dereferences Model and MediaRoot without null checks, so both must be set. If the CSV is
        /// "a,b", the result is "(a,b)". OnAnatomicRegionsChanged raises the change notification
        /// for this property.
        /// </summary>
        public string AnatomicRegionString => "(" + Model.MediaRoot.ClassicRegions.ToLocalizedCsv(_isDentalChartFDI) +
                                              ")";

        public ReadOnlyObservableCollection<IAnnotationModel> Annotations { get; }

        public bool ApplyInversion
        {
            get => Model.ApplyInversion;
            set => Model.ApplyInversion = value;
        }

        public bool ApplyPseudoColors
        {
            get => Model.ApplyPseudoColors;
            set => Model.ApplyPseudoColors = value;
        }

        public double Brightness
        {
            get => Model.Brightness;
            set => Model.Brightness = value;
        }

        public RangeWithDefault BrightnessRange => Model.BrightnessRange;

        public ContextMenuConfig ContextMenuConfig { get; }

        public double Contrast
        {
            get => Model.Contrast;
            set => Model.Contrast = value;
        }

        public RangeWithDefault ContrastRange => Model.ContrastRange;

        /// <summary>
        /// ToList takes a snapshot, so callers enumerating it do not see later changes to the
        /// model's filters until Filters is raised and read again.
        /// </summary>
        public IEnumerable<IFilterChainElement> Filters => Model.Filters.ToList();

        public IFenterixFocusPoint FocusPoint => Model.FocusPoint;

        public Point FocusPointInCanvas
        {
            get => _focusPointInCanvas;
            // Raises the change notification only when the new point differs from the stored one.
            set => CompareSetRaiseProperty(ref _focusPointInCanvas, value, () => FocusPointInCanvas);
        }

        public double Gamma
        {
            get => Model.Gamma;
            set => Model.Gamma = value;
        }

        public RangeWithDefault GammaRange => Model.GammaRange;

        /// <summary>
        /// Unlike the other forwarding properties this is null-safe: it yields false when there is
        /// no model or no media root.
        /// </summary>
        public bool HasFinding => Model?.MediaRoot?.HasFinding ?? false;

        public double Height
        {
            get => Model.Height;
            set => Model.Height = value;
        }

        public IInteraction Interaction
        {
            get => Model?.Interaction;
            // The getter is null-safe, but the setter needs a model and goes through
            // SetInteraction rather than assigning a property.
            set => Model.SetInteraction(value);
        }

        public bool InteractionActive
        {
            get => _interactionActive;
            set
            {
                // The cursor depends on the active flag, so InteractionCursor is raised only when
                // the flag actually changes.
                if (_interactionActive != value)
                {
                    _interactionActive = value;
                    RaisePropertyChanged(nameof(InteractionCursor));
                }
            }
        }

        /// <summary>
        /// Falls back to the not-allowed cursor when there is no model or the model cannot handle
        /// the current interaction.
        /// </summary>
        public virtual Cursor InteractionCursor =>
            HandlesInteraction(Interaction) ? Interaction.ToCursor(InteractionActive) : CustomCursors.NotAllowedInteraction;

        public IMediaFrameModel Model
        {
            get => _model;
            set
            {
                // The previous model is kept so that OnModelChanged can unsubscribe from it.
                IMediaFrameModel oldModel = _model;

                // Events are detached only when switching to a different model. Reassigning the
                // same instance skips the detach but still rebuilds the controllers and reattaches
                // the listeners.
                if (_model != value && oldModel != null)
                {
                    DetachEvents(oldModel);
                }

                // A null value returns right after the detach, so no controllers or listeners are
                // set up and _model is not overwritten.
                if (value == null)
                {
                    return;
                }

                // _model must be stored first, because CreateControllers and OnModelChanged read
                // Model.
                _model = value;
                // The new controllers start empty, so interactors and the interaction device set
                // earlier are not carried over.
                CreateControllers();
                OnModelChanged(oldModel);
                OnModelChangedAttachListener(_notifyPropertyChangedTalkThroughListener);
            }
        }

        public Vector Panning
        {
            get => Model.Panning;
            set => Model.Panning = value;
        }

        public bool SceneInteractorIsResponsible
        {
            get => _sceneInteractorIsResponsible;
            set => CompareSetRaiseProperty(ref _sceneInteractorIsResponsible, value, nameof(SceneInteractorIsResponsible));
        }

        public FaultState State
        {
            get => _state;
            protected set => CompareSetRaiseProperty(ref _state, value, () => State);
        }

        public string Title
        {
            get => _title;
            set
            {
                // Unlike the other setters, this raises the change notification even when the
                // value is unchanged.
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public double Width
        {
            get => Model.Width;
            set => Model.Width = value;
        }

        public double X
        {
            get => Model.X;
            set => Model.X = value;
        }

        public double Y
        {
            get => Model.Y;
            set => Model.Y = value;
        }

        public double Zoom
        {
            get => Model.Zoom;
            set => Model.Zoom = value;
        }

        public RangeWithDefault ZoomRange => Model.ZoomRange;

        protected ILogger Logger { get; }
        #endregion

        #region Public Methods and Operators

        public void AddInteractor(Func<IMediaFrameModel, IInteractor> interactorCreationFunc)
        {
            // The creation function receives the current model, so Model must already be assigned.
            _interactors.AddInteractor(interactorCreationFunc(Model));
        }

        public IFilterProgressManager GetProgressManager()
        {
            return _filterProgressManager;
        }

        public virtual bool HandlesInteraction(IInteraction interaction)
        {
            if (Model == null)
            {
                return false;
            }

            return Model.CanHandleInteraction(interaction);
        }

        public void OnAnatomicRegionsChanged()
        {
            RaisePropertyChanged(nameof(AnatomicRegionString));
        }

        public void ProcessEvent(InputEvent inputEvent)
        {
            // Events that arrive while interaction is inactive are dropped, not queued.
            if (InteractionActive == false)
            {
                return;
            }

            _interactors.ProcessEvent(inputEvent);
        }

        public bool RemoveInteractor(Type interactorType)
        {
            return _interactors.RemoveInteractor(interactorType);
        }

        public void SetInteractionDevice(IInteractionDevice device)
        {
            _interactors.InteractionDevice = device;
        }

        public override string ToString()
        {
            // Yields, for example, "Some.Namespace.TypeName, Instance: 3".
            return string.Format("{0}, Instance: {1}", GetType(), _instanceNo);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Called by the Model setter when switching models; it detaches only the talk-through
        /// listener from the given model.
        /// </summary>
        protected virtual void DetachEvents(INotifyPropertyChanged mediaFrameModel)
        {
            _notifyPropertyChangedTalkThroughListener.Detach(mediaFrameModel);
        }

        protected virtual void OnModelChanged(IMediaFrameModel oldModel)
        {
            // Paired with the subscription in SetAnnotationViewModels, so a model that is replaced
            // no longer calls OnModelClosing.
            if (oldModel != null)
            {
                oldModel.ModelClosing -= OnModelClosing;
            }

            // Runs only when Model is non-null; it synchronizes annotations and subscribes to
            // ModelClosing on the new model.
            Model.InvokeOnInstanceIfNotNull(SetAnnotationViewModels);
        }

        protected virtual void OnModelChangedAttachListener(
            INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            // Each AttachPassThrough re-raises the model's property name on this view model. The
            // Attach entries below run custom callbacks instead.
            Model.InvokeOnInstanceIfNotNull(mediaFrame =>
            {
                listener.AttachPassThrough<IMediaFrameModel, string>(mediaFrame,
                    mfm => mfm.Title, this);
                listener.AttachPassThrough<IMediaFrameModel, double>(mediaFrame,
                    mfm => mfm.X, this);
                listener.AttachPassThrough<IMediaFrameModel, double>(mediaFrame,
                    mfm => mfm.Y, this);
                listener.AttachPassThrough<IMediaFrameModel, double>(mediaFrame,
                    mfm => mfm.Width, this);
                listener.AttachPassThrough<IMediaFrameModel, double>(mediaFrame,
                    mfm => mfm.Height, this);
                listener.AttachPassThrough<IMediaFrameModel, double>(mediaFrame,
                    mfm => mfm.Zoom, this);
                listener.AttachPassThrough<IMediaFrameModel, RangeWithDefault>(mediaFrame,
                    mfm => mfm.ZoomRange, this);
                listener.AttachPassThrough<IMediaFrameModel, Vector>(mediaFrame,
                    mfm => mfm.Panning, this);
                listener.AttachPassThrough<IMediaFrameModel, SimpleRay3D>(mediaFrame,
                    mfm => mfm.DisplayFocus, this);
                listener.AttachPassThrough<IMediaFrameModel, IInteraction>(mediaFrame,
                    mfm => mfm.Interaction, this);
                listener.AttachPassThrough<IMediaFrameModel, IFenterixReadOnlyList<IAnnotationModel>>(mediaFrame,
                    mfm => mfm.Annotations, this);
                listener.AttachPassThrough<IMediaFrameModel, double>(mediaFrame,
                    mfm => mfm.Contrast, this);
                listener.AttachPassThrough<IMediaFrameModel, double>(mediaFrame,
                    mfm => mfm.Brightness, this);
                listener.AttachPassThrough<IMediaFrameModel, double>(mediaFrame,
                    mfm => mfm.Gamma, this);
                listener.AttachPassThrough<IMediaFrameModel, RangeWithDefault>(mediaFrame,
                    mfm => mfm.ContrastRange, this);
                listener.AttachPassThrough<IMediaFrameModel, RangeWithDefault>(mediaFrame,
                    mfm => mfm.BrightnessRange, this);
                listener.AttachPassThrough<IMediaFrameModel, RangeWithDefault>(mediaFrame,
                    mfm => mfm.GammaRange, this);
                listener.AttachPassThrough<IMediaFrameModel, bool>(mediaFrame,
                    mfm => mfm.ApplyInversion, this);
                listener.AttachPassThrough<IMediaFrameModel, bool>(mediaFrame,
                    mfm => mfm.ApplyPseudoColors, this);
                listener.AttachPassThrough<IMediaFrameModel, IFenterixFocusPoint>(mediaFrame,
                    mfm => mfm.FocusPoint, this);
                // Filters is exposed as a snapshot, so a change on the model raises it here so
                // that bindings fetch a fresh list.
                listener.Attach<IMediaFrameModel, IFenterixReadOnlyList<IFilterChainElement>>(mediaFrame,
                    mfm => mfm.Filters, () => RaisePropertyChanged(nameof(Filters)));
                // Annotations is both passed through and used to resynchronize the local
                // collection, keeping the two in step.
                listener.Attach<IMediaFrameModel, IFenterixReadOnlyList<IAnnotationModel>>(mediaFrame,
                    mfm => mfm.Annotations, () => _annotationCollectionSynchronizer.Synchronize(Model.Annotations));
                // The cursor depends on the current interaction, so a change of interaction
                // refreshes it.
                listener.Attach<IInteraction>(mediaFrame,
                    () => Interaction, () => RaisePropertyChanged(nameof(InteractionCursor)));
                // When the model's MediaRoot is replaced, the HasFinding subscription is moved to
                // the new root.
                listener.Attach<IMediaFrameModel, IMediaBaseModel>(mediaFrame, mediaFrameModel => mediaFrameModel.MediaRoot,
                    OnMediaRootChanged);
                // Called once here so that the current MediaRoot is hooked and HasFinding is
                // raised without waiting for a change.
                OnMediaRootChanged();
            });
        }

        protected virtual void OnModelClosing(object sender, EventArgs eventArgs)
        {
            // Both listeners are cleared before Model is reassigned, so no notifications from the
            // closing model reach this view model.
            _notifyPropertyChangedTalkThroughListener.DetachAll();
            _mediaRootPropertyChangedListener.DetachAll();
            Model.ModelClosing -= OnModelClosing;
            // Assigning null runs the setter's detach path for the current model.
            Model = null;
        }
        #endregion

        #region Methods

        private void CreateControllers()
        {
            // The selection controller is shared with the interaction controller, and interaction
            // starts in the select context.
            _selectionController = new SelectionController();
            _interactors = new InteractionController(Model, _selectionController);
            _interactors.Context = new SharedInteractionContext(InteractionContexts.SelectContext);
        }

        /// <summary>
        /// Receives failures from the synchronizer and logs the failing annotation model together
        /// with the exception.
        /// </summary>
        private void OnAnnotationViewModelConstructException(IAnnotationModel annotationModel, Exception exception)
        {
            Logger.Error("Exception building annotation view model for " + annotationModel, exception);
        }

        private void OnMediaRootChanged()
        {
            if (Model.MediaRoot != null)
            {
                // Only the new root's HasFinding is tracked, and each change re-raises HasFinding
                // on this view model.
                _mediaRootPropertyChangedListener.Attach(Model.MediaRoot, mediaBaseModel => mediaBaseModel.HasFinding,
                    () => RaisePropertyChanged(nameof(HasFinding)));
            }
            else
            {
                _mediaRootPropertyChangedListener.Detach(Model.MediaRoot);
            }

            // Raised in both branches because replacing the root can change the value; for
            // example, a null root makes HasFinding false.
            RaisePropertyChanged(nameof(HasFinding));
        }

        private void SetAnnotationViewModels(IMediaFrameModel mediaFrame)
        {
            _annotationCollectionSynchronizer.Synchronize(mediaFrame.Annotations);
            // Raised after synchronizing so that bindings pick up the collection of the new model.
            RaisePropertyChanged(nameof(Annotations));
            Model.ModelClosing += OnModelClosing;
        }
        #endregion
    }
}
