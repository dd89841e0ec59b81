/*
 * Hosts a SceneView from the Quatato library inside the template's PART_Workspace and stacks a WPF
 * annotation layer and an interaction layer over it. Input reaches the view model through this
 * control. Adjustment properties (brightness, contrast, gamma, inversion, pseudo colors) push
 * their value into the derived VisuManager and re-render. Camera changes re-render directly, and
 * Zoom, ZoomRange and Camera are bound one-way onto the SceneView once the template is applied.
 * Each annotation in the bound collection becomes either a Quatato adapter or a WPF view, and
 * collection change notifications keep them in sync. Input is held in an InputEventQueue while the
 * render engine reports a frame starting and released on any later state. RenderToBitmapSource
 * sizes an offscreen render, overrides visual element scaling for it, overlays offscreen
 * annotation views and returns a frozen Bgr24 bitmap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Common.Rendering;
using VelnoLin.Presentation.Controls;
using VelnoLin.Presentation.Controls.Interaction;
using VelnoLin.Presentation.Model.Contracts.Input;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;
using VelnoLin.Presentation.Scenes3D.Tools;
using VelnoLin.Presentation.Scenes3D.VisuManager;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Visualization;
using VelnoLin.Tools.Weak;
using Evvovik.Quatato.UI;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.DX;
using Size = System.Windows.Size;
using InputEvent = VelnoLin.Presentation.Common.InputEvents.InputEvent;
using InteractionControlWpf = VelnoLin.Presentation.Controls.Interaction.InteractionControlWpf;
using MouseEvent = VelnoLin.Presentation.Common.InputEvents.MouseEvent;
using MouseEventType = VelnoLin.Presentation.Common.InputEvents.MouseEventType;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes.Base
{
    /// <summary>
    /// Acts as viewport onto an quatato scene. MediaFrame visualization extensions will be added as attached properties to this class.
    /// </summary>
    [TemplatePart(Name = "PART_Workspace", Type = typeof(Decorator))]
    public abstract class MediaFrameViewBase : InteractionControlWpf, IMediaFrameViewBase, IView<IMediaFrameViewModel>, IDisposable
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to 1.0 and has no change callback here. The value reaches the scene only
        /// through the one-way binding made in SetSceneViewBindings.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double),
            typeof(MediaFrameViewBase),
            new FrameworkPropertyMetadata(1.0));

        /// <summary>
        /// Defaults to the range 0 to positive infinity. SetSceneViewBindings binds it onto
        /// SceneView.ZoomRangeProperty through a RangeConverter.
        /// </summary>
        public static readonly DependencyProperty ZoomRangeProperty = DependencyProperty.Register("ZoomRange",
            typeof(Range<double>), typeof(MediaFrameViewBase),
            new FrameworkPropertyMetadata(Range.Of<double>(0, double.PositiveInfinity)));

        /// <summary>
        /// A change calls OnCameraChanged, which re-renders the scene. The value is also bound
        /// one-way onto RenderDeviceWpfDX.CameraProperty.
        /// </summary>
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register("Camera",
            typeof(CompiledCamera), typeof(MediaFrameViewBase),
            new FrameworkPropertyMetadata(OnCameraChanged));

        /// <summary>
        /// Registered through a lambda-based helper. Every change is forwarded to the abstract
        /// instance OnFocusPointChanged with both the old and the new value.
        /// </summary>
        public static readonly DependencyProperty FocusPointProperty =
            DependencyPropertyUtil.Register((MediaFrameViewBase x) => x.FocusPoint, OnFocusPointChanged);

        /// <summary>
        /// Has no change callback in this class, so setting it triggers no work here.
        /// </summary>
        public static readonly DependencyProperty FocusPointInCanvasProperty =
            DependencyPropertyUtil.Register((MediaFrameViewBase x) => x.FocusPointInCanvas);

        /// <summary>
        /// Defaults to 0.0. A change copies the current value into VisuManager.Brightness and
        /// re-renders through PerformActionOnView.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness",
            typeof(double), typeof(MediaFrameViewBase), new PropertyMetadata(0.0, OnBrightnessChanged));

        /// <summary>
        /// Defaults to 0.0. A change copies the value into VisuManager.Contrast and re-renders.
        /// </summary>
        public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast",
            typeof(double), typeof(MediaFrameViewBase), new PropertyMetadata(0.0, OnContrastChanged));

        /// <summary>
        /// Defaults to 1.0, unlike brightness and contrast which default to 0.0. A change copies
        /// the value into VisuManager.Gamma and re-renders.
        /// </summary>
        public static readonly DependencyProperty GammaProperty = DependencyProperty.Register("Gamma", typeof(double),
            typeof(MediaFrameViewBase), new PropertyMetadata(1.0, OnGammaChanged));

        /// <summary>
        /// Defaults to false. A change copies the flag into VisuManager.ApplyInversion and
        /// re-renders.
        /// </summary>
        public static readonly DependencyProperty ApplyInversionProperty = DependencyProperty.Register("ApplyInversion",
            typeof(bool), typeof(MediaFrameViewBase), new PropertyMetadata(false, OnApplyInversionChanged));

        /// <summary>
        /// Defaults to false. A change copies the flag into VisuManager.ApplyPseudoColors and
        /// re-renders.
        /// </summary>
        public static readonly DependencyProperty ApplyPseudoColorsProperty = DependencyProperty.Register(
            "ApplyPseudoColors", typeof(bool), typeof(MediaFrameViewBase),
            new PropertyMetadata(false, OnApplyPseudoColorsChanged));

        /// <summary>
        /// A change rebuilds the interaction overlay layer and then calls the virtual
        /// HandleInteraction.
        /// </summary>
        public static readonly DependencyProperty InteractionProperty =
            DependencyPropertyUtil.Register((MediaFrameViewBase x) => x.Interaction, OnInteractionChanged);

        /// <summary>
        /// A change moves the collection-changed subscription to the new collection and rebuilds
        /// every adapter and WPF view.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = DependencyPropertyUtil.Register(
            (MediaFrameViewBase x) => x.Annotations, OnAnnotationsChanged);

        /// <summary>
        /// No default value is given, so the property starts as null. A change forwards the new
        /// value to the virtual OnFiltersChanged.
        /// </summary>
        public static readonly DependencyProperty FiltersProperty = DependencyProperty.Register("Filters",
            typeof(IEnumerable<IFilterChainElement>), typeof(MediaFrameViewBase),
            new PropertyMetadata(OnFiltersChanged));

        #endregion

        #region Fields

        /// <summary>
        /// One logger shared by all instances. It is used for the workspace message in
        /// SceneViewIntoWorkspace, while per-instance messages go through Logger.
        /// </summary>
        private static readonly ILogger _staticLogger =
            LoggerService.GetInstance().GetLogger(typeof(MediaFrameViewBase));

        /// <summary>
        /// Incremented with Interlocked each time an instance is created, and never decremented in
        /// this class. It feeds InstanceNo, so instance numbers stay distinct for the life of the
        /// process.
        /// </summary>
        private static int _instanceCount;

        /// <summary>
        /// Root element placed as the workspace decorator's child. SetWorkspaceChild fills it in a
        /// fixed order: scene view, then annotation grid, then interaction grid. Later children
        /// draw on top of earlier ones.
        /// </summary>
        private readonly Grid _wrappingGrid = new Grid();

        /// <summary>
        /// Layer for <see cref="Annotations"/>
        /// </summary>
        private readonly Grid _annotationGrid = new Grid();

        /// <summary>
        /// Maps each annotation shown as a WPF view to that view, so RemoveAnnotationAdapter can
        /// find it. Annotations backed by Quatato adapters are tracked in AnnotationQuatatoAdapters
        /// instead.
        /// </summary>
        private readonly Dictionary<IAnnotationModel, UIElement> _annotationWpfViews =
            new Dictionary<IAnnotationModel, UIElement>();

        /// <summary>
        /// Holds the editor view for the current Interaction, if any. OnInteractionChanged empties
        /// it on every change.
        /// </summary>
        private readonly Grid _interactionsGrid = new Grid();
        /// <summary>
        /// Backing field for SceneViewObj. If it is null when the template is applied, scene
        /// bindings and input wiring are skipped.
        /// </summary>
        private SceneView _sceneViewObj;
        /// <summary>
        /// Context menu captured on the first Loaded. OnIsMouseCaptureWithinChanged puts it back
        /// after mouse capture ends.
        /// </summary>
        private ContextMenu _preservedContextMenu;

        /// <summary>
        /// Created in HookRenderStateChanging and kept so Dispose can detach it from
        /// RenderEngine.RenderingStateChanging.
        /// </summary>
        private WeakEventHandler<MediaFrameViewBase, RenderingStateChangingEventArgs> _renderingStateHandler;

        // thread access safe
        private InputEventQueue _eventQueue;

        #endregion

        #region Events

        /// <summary>
        /// This event is raised by the base class after the QUATATO SceneView has finished rendering.
        /// The event is raised on the UI thread.
        /// </summary>
        public event EventHandler FinishedRendering;

        #endregion

        #region Contract properties

        #region ViewModel

        /// <summary>
        /// Nothing but a cast of DataContext, so it returns null for any DataContext that is not an
        /// IMediaFrameViewModel. Setting it raises DataContextChanged, and OnDataContextChanged
        /// then rewires input.
        /// </summary>
        public IMediaFrameViewModel ViewModel
        {
            get { return DataContext as IMediaFrameViewModel; }
            set { DataContext = value; }
        }

        #endregion

        #region Guid

        /// <summary>
        /// The global id of this view.
        /// </summary>
        public Guid Guid { get; protected set; }

        #endregion

        #region Zoom

        /// <summary>
        /// Represents the MediaFrame zoom factor.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Double"/> containing the MediaFrame's zoom factor.
        /// </returns>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        #endregion

        #region ZoomRange

        /// <summary>
        /// The range in which Zoom can be set during interactions
        /// </summary>
        /// 
        /// <returns>
        /// A <see cref="T:VelnoLin.Tools.Types.Range"/> containing the MediaFrame's zoom range.
        /// </returns>
        public Range<double> ZoomRange
        {
            get { return (Range<double>)GetValue(ZoomRangeProperty); }
            set { SetValue(ZoomRangeProperty, value); }
        }

        #endregion

        #region Camera

        /// <summary>
        /// Camera to be visualized.
        /// </summary>
        /// <returns>
        /// A <see cref="T:VelnoLin.Tools.Visualization.CompiledCamera"/> containing the MediaFrame's camera.
        /// </returns>
        public CompiledCamera Camera
        {
            get { return (CompiledCamera)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        #endregion

        #region FocusPoint

        /// <summary>
        /// Represents the focus point.
        /// </summary>
        /// 
        /// <returns>
        /// A <see cref="T:VelnoLin.Business.MediaManagement.Contracts.BaseTypes.IFenterixFocusPoint"/> containing the MediaFrame's focus point.
        /// </returns>
        public IFenterixFocusPoint FocusPoint
        {
            get { return (IFenterixFocusPoint)GetValue(FocusPointProperty); }
            set { SetValue(FocusPointProperty, value); }
        }

        /// <summary>
        /// Called from the static property callback after both values have been cast to
        /// IFenterixFocusPoint. Each derived view decides how the scene follows the new focus
        /// point.
        /// </summary>
        protected abstract void OnFocusPointChanged(IFenterixFocusPoint oldFocusPoint, IFenterixFocusPoint newFocusPoint);

        #endregion

        #region FocusPointInCanvas

        /// <summary>
        /// Represents the focus point.
        /// </summary>
        /// 
        /// <returns>
        /// A <see cref="T:System.Windows.Point"/> containing the MediaFrame's focus point in 2D Canvas coordinates.
        /// </returns>
        public Point FocusPointInCanvas
        {
            get { return (Point)GetValue(FocusPointInCanvasProperty); }
            set { SetValue(FocusPointInCanvasProperty, value); }
        }

        #endregion

        #region Brightness

        /// <summary>
        /// Represents the MediaFrame's brightness.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Double"/> containing the MediaFrame's brightness.
        /// </returns>
        public double Brightness
        {
            get { return (double)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        #endregion

        #region Contrast

        /// <summary>
        /// Represents the MediaFrame's contrast.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Double"/> containing the MediaFrame's contrast.
        /// </returns>
        public double Contrast
        {
            get { return (double)GetValue(ContrastProperty); }
            set { SetValue(ContrastProperty, value); }
        }

        #endregion

        #region Gamma

        public double Gamma
        {
            get { return (double)GetValue(GammaProperty); }
            set { SetValue(GammaProperty, value); }
        }

        #endregion

        #region ApplyInversion

        public bool ApplyInversion
        {
            get { return (bool)GetValue(ApplyInversionProperty); }
            set { SetValue(ApplyInversionProperty, value); }
        }

        #endregion

        #region ApplyPseudoColors

        public bool ApplyPseudoColors
        {
            get { return (bool)GetValue(ApplyPseudoColorsProperty); }
            set { SetValue(ApplyPseudoColorsProperty, value); }
        }

        #endregion

        #region Interaction

        /// <summary>
        /// All not consumed events, which are given to the control are converted to <see cref="IInteraction"/> and set to this property.
        /// The binding has to be in <see cref="BindingMode.TwoWay"/> to set the interaction back to null,
        /// otherwise the interaction is treated as interaction done.
        /// </summary>
        public IInteraction Interaction
        {
            get { return (IInteraction)GetValue(InteractionProperty); }
            set { SetValue(InteractionProperty, value); }
        }

        /// <summary>
        /// Disposes and removes every previous overlay first. An editor is added only when the view
        /// model reports that it handles the new interaction. For example, switching from a
        /// DensityMeasurementInteraction to a BrightnessContrastAdjustmentInteraction replaces the
        /// DensityInteractionView with a BrightnessContrastEditor. Any other interaction type, or a
        /// null one, leaves the layer empty.
        /// </summary>
        internal static void OnInteractionChanged(MediaFrameViewBase mediaFrameViewBase,
            IInteraction oldValue, IInteraction newValue)
        {
            // Overlays that implement IDisposable are disposed before Clear, because removing them
            // from the grid alone does not dispose them.
            mediaFrameViewBase._interactionsGrid.Children.OfType<IDisposable>().ForEach(visual => visual.Dispose());
            mediaFrameViewBase._interactionsGrid.Children.Clear();

            // With a null ViewModel the null-conditional call yields null, which is not true, so
            // no overlay is added.
            if (mediaFrameViewBase.ViewModel?.HandlesInteraction(newValue) == true)
            {
                if (newValue is DensityMeasurementInteraction)
                    mediaFrameViewBase._interactionsGrid.Children.Add(new DensityInteractionView(mediaFrameViewBase));

                else if (newValue is BrightnessContrastAdjustmentInteraction)
                    mediaFrameViewBase._interactionsGrid.Children.Add(new BrightnessContrastEditor(mediaFrameViewBase));
            }

            // Runs for every change, whether or not an overlay was added, and after the overlay
            // layer has been rebuilt.
            mediaFrameViewBase.HandleInteraction(oldValue, newValue);
        }


        /// <summary>
        /// Empty hook for derived views. It receives both interactions after the base overlay has
        /// been updated.
        /// </summary>
        virtual internal void HandleInteraction(IInteraction oldValue, IInteraction newValue)
        {
        }

        #endregion

        #region Annotations

        /// <summary>
        /// Annotations are added to the visualization anyware. So the user interacts with the annotations.
        /// Having different modes, we need a place to manipulate and draw annotations for example. This is
        /// then owned by the visualization. So if there are annotations added, the visualization will manage
        /// them. Adding and removal has to be done via binding on the property on the MediaFrameView.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/> containing the MediaFrame's annotations.
        /// </returns>
        public ReadOnlyObservableCollection<IAnnotationModel> Annotations
        {
            get { return (ReadOnlyObservableCollection<IAnnotationModel>)GetValue(AnnotationsProperty); }
            set { SetValue(AnnotationsProperty, value); }
        }

        /// <summary>
        /// The subscription moves from the old collection to the new one before any adapters are
        /// rebuilt, so later item changes reach only the current collection. The old items'
        /// adapters are removed, the WPF layer and its map are emptied, and every item of the new
        /// collection goes through TryAddAnnotationAdapter.
        /// </summary>
        internal static void OnAnnotationsChanged(MediaFrameViewBase mediaFrameView,
            ReadOnlyObservableCollection<IAnnotationModel> oldCollection,
            ReadOnlyObservableCollection<IAnnotationModel> newCollection)
        {
            // The implicit conversion turns a null collection into a null notifier, so a null on
            // either side just skips that subscription step.
            INotifyCollectionChanged oldNotifier = oldCollection;
            INotifyCollectionChanged newNotifier = newCollection;
            if (oldNotifier != null)
                oldNotifier.CollectionChanged -= mediaFrameView.OnAnnotationsItemsChanged;
            if (newNotifier != null)
                newNotifier.CollectionChanged += mediaFrameView.OnAnnotationsItemsChanged;

            // Removes the old items one by one. WPF views are matched first, then Quatato
            // adapters, both inside RemoveAnnotationAdapter.
            oldCollection?.ForEach(mediaFrameView.RemoveAnnotationAdapter);
            // Only the WPF annotation layer is cleared; Quatato adapters were removed one by one just
            // above.
            mediaFrameView._annotationGrid?.Children.Clear();
            // Emptied together with the grid so that no stale model keeps pointing at a view that
            // is no longer shown.
            mediaFrameView._annotationWpfViews.Clear();
            // A null new collection leaves both layers empty.
            newCollection?.ForEach(mediaFrameView.TryAddAnnotationAdapter);
        }

        /// <summary>
        /// Event handler for the collection changed event on the annotations.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs">Annotations to be added or removed. Please be aware of <see cref="NotifyCollectionChangedAction.Replace"/> which is at the moment
        /// not supported and therefore ignored.</param>
        protected void OnAnnotationsItemsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Replace and any other action fall through to default and change nothing.
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // OfType skips any added item that is not an IAnnotationModel.
                    eventArgs.NewItems.OfType<IAnnotationModel>().ForEach(TryAddAnnotationAdapter);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // nothing to do as the item is moved via the ordering
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Each removed item is looked up first among WPF views, then among Quatato
                    // adapters.
                    eventArgs.OldItems.OfType<IAnnotationModel>().ForEach(RemoveAnnotationAdapter);
                    break;
                // A Reset usually carries no OldItems, so all adapters and views are rebuilt
                // from the current collection.
                case NotifyCollectionChangedAction.Reset:
                    // Deactivates every adapter over a ToList snapshot, then empties the adapter
                    // list, the WPF layer and the view map.
                    AnnotationQuatatoAdapters.ToList().ForEach(adapter => adapter.Deactivate());
                    AnnotationQuatatoAdapters.Clear();
                    _annotationGrid.Children.Clear();
                    _annotationWpfViews.Clear();
                    // A null Annotations after a Reset leaves everything empty.
                    Annotations?.ForEach(TryAddAnnotationAdapter);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the adapter of the Annotation.
        /// </summary>
        /// <param name="annotationModel"></param>
        protected virtual void RemoveAnnotationAdapter(IAnnotationModel annotationModel)
        {
            // A WPF view takes precedence. When one is found, it is removed from the map and the
            // grid, and the method returns without touching Quatato adapters.
            if (_annotationWpfViews.TryGetValue(annotationModel, out var wpfView))
            {
                _annotationWpfViews.Remove(annotationModel);
                _annotationGrid.Children.Remove(wpfView);
                return;
            }
            // Matches the adapter whose Annotation is the same object, compared by reference
            // through the interface types.
            var annotationAdapter =
                AnnotationQuatatoAdapters.FirstOrDefault(adapter => adapter.Annotation == annotationModel);
            if (annotationAdapter == null)
            {
                // An annotation found in neither layer is only logged, and nothing else changes.
                Logger.Warn("Could not find measurement. Delete was not successful.");
                return;
            }

            // The adapter is deactivated before it is dropped from the list.
            annotationAdapter.Deactivate();
            AnnotationQuatatoAdapters.Remove(annotationAdapter);
        }

        /// <summary>
        /// Quatato adapters currently active for annotations. TryAddAnnotationAdapter fills this
        /// list, and RemoveAnnotationAdapter and the Reset case empty it.
        /// </summary>
        internal ObservableCollection<IAnnotationAdapter<IAnnotationModel>> AnnotationQuatatoAdapters { get; } =
            new ObservableCollection<IAnnotationAdapter<IAnnotationModel>>();

        #endregion

        #region Filters

        /// <summary>
        /// Read and written through FiltersProperty. Each change reaches OnFiltersChanged, which
        /// hands the filters to the VisuManager.
        /// </summary>
        public IEnumerable<IFilterChainElement> Filters
        {
            get { return (IEnumerable<IFilterChainElement>)GetValue(FiltersProperty); }
            set { SetValue(FiltersProperty, value); }
        }

        #endregion

        #endregion

        #region Abstract methods

        /// <summary>
        /// VisuManager is a wrapper class of Quatato SceneView that handles most of the functionalities associated with viz.
        /// </summary>
        protected abstract VisuManager.VisuManager VisuManager { get; }

        /// <summary>
        /// A ViewModel that has AnnotationModels will have to implement <see cref="IAnnotationAdapterFactory"/>.
        /// </summary>
        protected abstract IAnnotationAdapterFactory AnnotationQuatatoAdapterFactory { get; }

        /// <summary>
        ///     A ViewModel that has AnnotationModels will have to implement <see cref="IAnnotationWpfFactory" />.
        /// </summary>
        protected abstract IAnnotationWpfFactory AnnotationWpfAdapterFactory { get; }

        #endregion

        #region Internal properties

        /// <summary>
        /// The actual quatato scene view instance which is a child of the visuals.
        /// </summary>
        internal SceneView SceneViewObj
        {
            // Plain read of the backing field.
            get { return _sceneViewObj; }
            // Assigning the same instance does nothing. Assigning a new one only stores it: the
            // workspace placement and the bindings change only the next time the template is
            // applied.
            set
            {
                if (_sceneViewObj == value)
                    return;
                _sceneViewObj = value;
            }
        }

        #endregion

        #region (Protected) Implementation

        #region Methods

        /// <summary>
        /// Create MediaFrameViewBase.
        /// </summary>
        public MediaFrameViewBase()
        {
            // Initalize runs first, so the logger, render engine and render-state hook are ready
            // before DataContextChanged is subscribed.
            Initalize();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Order matters here: Logger is set first because later steps log, and the render engine
        /// is initialized before the render-state event is hooked.
        /// </summary>
        private void Initalize()
        {
            // GetType gives the concrete derived type, so log entries name the actual view class.
            Logger = LoggerService.GetInstance().GetLogger(GetType());
            Loaded += PreserveContextMenu; // dirty hack for styles removing the context menu at some point

            // Runs on every construction. InitializeRenderEngine serializes these calls across
            // threads.
            InitializeRenderEngine();
            // Subscribes this instance to render-state changes, which drive input queueing and
            // FinishedRendering.
            HookRenderStateChanging();
            // InstanceNo is already assigned here, because property initializers run before the
            // constructor body.
            Logger.Debug("MediaFrameView constructed, instance: " + InstanceNo);
        }

        /// <summary>
        /// The action reads the property's current value rather than eventArgs.NewValue.
        /// PerformActionOnView then re-renders the scene.
        /// </summary>
        private static void OnBrightnessChanged(object dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            Action<MediaFrameViewBase> action = frameView => frameView.VisuManager.Brightness = frameView.Brightness;
            PerformActionOnView(dependencyObject, action);
        }

        /// <summary>
        /// Copies Gamma into the VisuManager, then re-renders.
        /// </summary>
        private static void OnGammaChanged(object dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            Action<MediaFrameViewBase> action = frameView => frameView.VisuManager.Gamma = frameView.Gamma;
            PerformActionOnView(dependencyObject, action);
        }

        /// <summary>
        /// Copies the inversion flag into the VisuManager, then re-renders.
        /// </summary>
        private static void OnApplyInversionChanged(object dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            Action<MediaFrameViewBase> action = frameView => frameView.VisuManager.ApplyInversion = frameView.ApplyInversion;
            PerformActionOnView(dependencyObject, action);
        }

        /// <summary>
        /// Copies the pseudo-color flag into the VisuManager, then re-renders.
        /// </summary>
        private static void OnApplyPseudoColorsChanged(object dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            Action<MediaFrameViewBase> action =
                frameView => frameView.VisuManager.ApplyPseudoColors = frameView.ApplyPseudoColors;
            PerformActionOnView(dependencyObject, action);
        }

        /// <summary>
        /// Bypasses the VisuManager and only re-renders. The render time returned by RenderScene is
        /// discarded.
        /// </summary>
        private static void OnCameraChanged(object dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var _ = ((MediaFrameViewBase)dependencyObject).RenderScene();
        }

        /// <summary>
        /// Copies Contrast into the VisuManager, then re-renders.
        /// </summary>
        private static void OnContrastChanged(object dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            Action<MediaFrameViewBase> action = frameView => frameView.VisuManager.Contrast = frameView.Contrast;
            PerformActionOnView(dependencyObject, action);
        }

        /// <summary>
        /// Static adapter for the helper-registered callback. It casts the sender and both values
        /// before calling the abstract instance method.
        /// </summary>
        private static void OnFocusPointChanged(object mediaFrame, object oldFocusPoint,
            object newFocusPoint)
        {
            ((MediaFrameViewBase) mediaFrame).OnFocusPointChanged((IFenterixFocusPoint) oldFocusPoint, (IFenterixFocusPoint) newFocusPoint);
        }

        /// <summary>
        /// The "as" cast passes null on for a null value or one that is not an IEnumerable of
        /// IFilterChainElement.
        /// </summary>
        private static void OnFiltersChanged(object dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            ((MediaFrameViewBase) dependencyObject).OnFiltersChanged(eventArgs.NewValue as IEnumerable<IFilterChainElement>);
        }

        /// <summary>
        /// When the VisuManager is still null, the null-conditional call skips the update, so the
        /// filters do not reach it.
        /// </summary>
        protected virtual void OnFiltersChanged(IEnumerable<IFilterChainElement> filters)
        {
            VisuManager?.UpdateFilters(filters);
        }

        /// <summary>
        /// Shared by every adjustment callback. The action runs on the view and then the scene is
        /// re-rendered, so each adjustment change costs one render. A null sender returns without
        /// doing either.
        /// </summary>
        private static void PerformActionOnView(object dp, Action<MediaFrameViewBase> action)
        {
            var mediaFrameViewBase = (MediaFrameViewBase)dp;
            if (mediaFrameViewBase == null)
                return;

            action(mediaFrameViewBase);
            mediaFrameViewBase.RenderScene();
        }

        /// <summary>
        /// Locks on the type object, so constructors on several threads run this block one at a
        /// time. InitializeDirect3D is called on every construction, while the exception handler is
        /// attached only if none is attached yet.
        /// </summary>
        private static void InitializeRenderEngine()
        {
            lock (typeof(MediaFrameViewBase))
            {
                RenderEngineDX.InitializeDirect3D(IntPtr.Zero);

                if (!RenderExceptionHandler.IsHandlerAttached())
                    new RenderExceptionHandler().AttachHandler();
            }
        }

        /// <summary>
        /// The queue is created lazily, once per instance, and delivers released events to
        /// ProcessInputEvent. Removing the handler before adding it keeps a single subscription
        /// when the template is applied more than once.
        /// </summary>
        private void BindInputEvents()
        {
            // Before this point _eventQueue is null, so OnDataContextChanged has nothing to
            // subscribe.
            if (_eventQueue == null)
                _eventQueue = new InputEventQueue(ProcessInputEvent);
            InputEvent -= _eventQueue.ProcessEvent;
            InputEvent += _eventQueue.ProcessEvent;
        }

        /// <summary>
        /// Events that arrive while the control is not loaded are dropped. Otherwise the preview
        /// step runs first, then this view is registered as the interaction device, then the view
        /// model processes the event. ViewModel is taken as non-null here; OnDataContextChanged
        /// unhooks input when DataContext is cleared.
        /// </summary>
        private void ProcessInputEvent(InputEvent inputEvent)
        {
            if(!IsLoaded)
                return;

            PreviewProcessEvent(inputEvent);

            // Set before ProcessEvent so that the view model already knows which view the event
            // came from.
            ViewModel.SetInteractionDevice(this);
            ViewModel.ProcessEvent(inputEvent);
        }

        /// <remarks>
        /// override this in derived MediaFrameView's to process the <see cref="InputEvent"/> before forwarding it to the base impl (never use a non-base impl in WPF controls)
        /// </remarks>
        protected virtual void PreviewProcessEvent(InputEvent inputEvent)
        {
            // For mouse events, InteractionActive becomes true when the pointer is inside the
            // scene's ROI or the event is a wheel event. For example, a move outside the ROI gives
            // false, while a wheel event outside it gives true. Other events leave
            // InteractionActive as it was.
            var mouseEvent = inputEvent as MouseEvent;
            var sceneInteractorIsResponsible = false;

            if (mouseEvent != null)
            {
                var inputPosition = new Point(mouseEvent.X, mouseEvent.Y);

                ViewModel.InteractionActive = SceneViewObj.Scene.IsPointInsideROI(inputPosition) ||
                                              mouseEvent.Type == MouseEventType.Wheel;
            }

            // The Quatato interactor sees every event first. Its ref flag tells the view model
            // whether the scene took over.
            SceneViewObj.Scene.Interaction.FilterAndQueueEvent(inputEvent.ToQuatatoEvent(), ref sceneInteractorIsResponsible);

            // Stays false unless the scene interactor set the ref flag.
            ViewModel.SceneInteractorIsResponsible = sceneInteractorIsResponsible;
        }

        /// <summary>
        /// A non-null DataContext re-subscribes input only once the queue exists, which means after
        /// the template was applied. Before that, BindInputEvents makes the first subscription. It
        /// then attaches an AssociatedView for this control to the model.
        /// </summary>
        protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // When DataContext is cleared, input is unhooked, so no event reaches a null view
            // model. A later DataContext hooks input up again.
            if (DataContext is null)
            {
                // The queue object is kept, so a later DataContext can reuse it.
                if (_eventQueue != null)
                    InputEvent -= _eventQueue.ProcessEvent;

                return;
            }

            // Removing before adding keeps exactly one subscription however often the DataContext
            // changes.
            if (_eventQueue != null)
            {
                InputEvent -= _eventQueue.ProcessEvent;
                InputEvent += _eventQueue.ProcessEvent;
            }

            // A ViewModel that is null or not an IMediaFrameViewModel makes model null, and the
            // method returns. A view model must also implement IViewModel of IMediaFrameModel, or
            // the cast throws.
            var model = ((IViewModel<IMediaFrameModel>)ViewModel)?.Model;
            if (model is null)
                return;

            // Stores an AssociatedView for this control on the model through its mixin, so the
            // model can reach the view that shows it.
            model.Mixin().Set<AssociatedView>(new AssociatedView(this));
        }

        /// <summary>
        /// While mouse capture is within the control, its context menu is set to null. When capture
        /// ends, the menu saved on the first Loaded is put back.
        /// </summary>
        protected override void OnIsMouseCaptureWithinChanged(DependencyPropertyChangedEventArgs eventArgs)
        {
            ContextMenu = (bool)eventArgs.NewValue ? null : _preservedContextMenu;
        }

        /// <summary>
        /// Returns TimeSpan.MinValue when there is no scene view or no scene. Otherwise it returns
        /// the TimeSpan that the scene's RenderScene returns.
        /// </summary>
        protected virtual TimeSpan RenderScene()
        {
            if(SceneViewObj?.Scene is null)
                return TimeSpan.MinValue;

            return SceneViewObj.Scene.RenderScene();
        }

        /// <summary>
        /// Runs the same cleanup as Dispose(bool) and then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches the subscriptions made by this class: the render-state handler,
        /// DataContextChanged, the current annotation collection and the input queue. It does the
        /// same whether disposing is true or false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(_renderingStateHandler != null)
                RenderEngine.RenderingStateChanging -= (EventHandler<RenderingStateChangingEventArgs>)_renderingStateHandler;

            DataContextChanged -= OnDataContextChanged;

            if (Annotations is INotifyCollectionChanged annotationsNotifier)
                annotationsNotifier.CollectionChanged -= OnAnnotationsItemsChanged;
            if (_eventQueue != null)
                InputEvent -= _eventQueue.ProcessEvent;
        }

        /// <summary>
        /// Appends the instance number, for example "…, Instance: 3", so log lines can tell views
        /// apart.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Instance: {1}", base.ToString(), InstanceNo);
        }

        #region Template

        /// <summary>
        /// Does nothing in design mode. Otherwise it places the scene view in the workspace; if
        /// there is no scene view it stops before bindings and input, which both use SceneViewObj.
        /// Input is bound last, after the bindings.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (DesignTime.IsInDesignMode)
                return;

            base.OnApplyTemplate();

            SceneViewIntoWorkspace();

            if (_sceneViewObj == null)
                return;

            SetSceneViewBindings();

            BindInputEvents();
        }

        /// <summary>
        /// The lookup is cast to Border, so any other element under PART_Workspace leaves Workspace
        /// null, logs an error and places nothing.
        /// </summary>
        private void SceneViewIntoWorkspace()
        {
            Workspace = GetTemplateChild("PART_Workspace") as Border;

            if (Workspace == null)
            {
                Logger.Error("workspace is null, template was not correct.");
                return;
            }

            _staticLogger.Debug("View: " + InstanceNo + " OnApplyTemplate SetWorkspaceChild!");

            // SceneViewObj may be null here; then only the annotation and interaction grids are
            // placed.
            SetWorkspaceChild(SceneViewObj);
        }

        #endregion

        /// <summary>
        /// The wrapping grid is detached from any previous decorator first, because a WPF element
        /// can have only one logical parent. Its children are then rebuilt with the scene view
        /// underneath both overlay grids. A Workspace that is not a Decorator leaves everything
        /// unchanged.
        /// </summary>
        protected virtual void SetWorkspaceChild(UIElement sceneView)
        {
            if (!(Workspace is Decorator decorator))
                return;

            if (_wrappingGrid.Parent is Decorator previousDecorator)
                previousDecorator.Child = null;
            _wrappingGrid.Children.Clear();

            if (sceneView != null)
                _wrappingGrid.Children.Add(sceneView);
            // Added even without a scene view, so annotation and interaction overlays can still be
            // shown.
            _wrappingGrid.Children.Add(_annotationGrid);
            _wrappingGrid.Children.Add(_interactionsGrid);

            // Assigning the decorator's child is what makes the layers visible.
            decorator.Child = _wrappingGrid;
        }

        #region Handlers and Events

        /// <summary>
        /// Raises the FinishedRendering event.
        /// </summary>
        /// <param name="logicalTime">total rendering time</param>
        protected virtual void OnFinishedRendering(TimeSpan logicalTime)
        {
            // The handler list is copied into a local before the null check, so a handler removed
            // in between is not invoked on null.
            var finishedRenderingHandler = FinishedRendering;
            finishedRenderingHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every instance attaches this handler to RenderEngine.RenderingStateChanging, so the
        /// scene check drops notifications for other views' scenes. Starting begins queueing input
        /// and every other state ends it. Finished also raises FinishedRendering before queueing
        /// ends.
        /// </summary>
        protected virtual void OnRenderingStateChanged(object sender, RenderingStateChangingEventArgs eventArgs)
        {
            if (eventArgs.Scene == null)
                return;

            if (SceneViewObj == null || eventArgs.Scene != SceneViewObj.Scene)
                return;

            // Finished raises FinishedRendering. Input is queued while a frame renders and released
            // afterwards, so events never reach the scene mid-render.
            if (eventArgs.State == RenderingStateChangingEventArgs.RenderingState.Finished)
                OnFinishedRendering(eventArgs.LogicalTime);

            // Any state other than Starting, including Finished, ends queueing.
            if (eventArgs.State == RenderingStateChangingEventArgs.RenderingState.Starting)
                _eventQueue?.BeginQueueing();
            else
                _eventQueue?.EndQueueing();
        }


        #endregion

        #region Contract methods

        /// <summary>
        /// Checks whether the given world position lies outside of the scene extent.
        /// </summary>
        public virtual bool IsPointExtendingScene(Point3D worldPosition)
        {
            // Returns true when the point lies outside the scene extent's box. It needs a scene
            // view with a scene.
            var sceneBox = SceneViewObj.Scene.SceneExtent.Box;
            return !sceneBox.Contains(worldPosition);
        }

        /// <summary>
        /// Renders the current scene view in the given state into a BitmapSource.
        /// This Method has to obey the size given, given as limitSize and aspect ratio. It has to be one if these
        /// two params can not be fulfilled.
        /// </summary>
        /// <param name="state">Current desired state of the view, the image source should contain.</param>
        /// <param name="limitSize">The max width or height of the output image. Minimum is 1x1.</param>
        /// <param name="visualElementScaling">The visual element scaling</param>
        /// <param name="desiredSceneResolution">The desired render resolution in mm/px</param>
        /// <param name="resultingSceneResolution">the effective render resolution of the image in mm/px. This could differ due to aspect ratio restrictions.</param>
        /// <param name="image">The rendered image.</param>
        /// <exception cref="FenterixInvalidArgumentException">Thrown when the frame state's size is not initialized.</exception>
        public void RenderToBitmapSource(FrameState state, Size limitSize,
            VisualScaling visualElementScaling, double? desiredSceneResolution,
            out double resultingSceneResolution, out BitmapSource image)
        {
            // Trace: with a frame state of 800x600, a current resolution of 0.5 mm/px, a desired
            // 0.25 and a limit of 1000x1000, the desired size is 1600x1200. That exceeds the
            // limit, so it is fitted to 1000x750. The scale is then 1.25 on both axes, giving an
            // effective resolution of 0.5/1.25 = 0.4 mm/px.
            Logger.DebugFormat(
                "Rendering to bitmap source: requested scene resolution: {0}, limit size: {1}, viewmodel Size: {2} x {3}",
                desiredSceneResolution, limitSize, ViewModel.Width, ViewModel.Height);

            // Only Size.Empty is rejected here. A zero-size state is not caught by this check.
            if (state.Size == Size.Empty)
                throw new FenterixInvalidArgumentException(
                    "FrameState.Size is not initialized.");

            // The resolution currently shown, in mm/px, computed from the model's visualization
            // radius, the state zoom and the frame size.
            var currRes = AdaptationHelper.CalculateResolution(
                ((IViewModel<IMediaFrameModel>)ViewModel).Model.TryGetVisualizationInfo().Radius, state.Zoom, state.Size.Width,
                state.Size.Height);

            var sizeToRenderAtCurrentResolution = state.Size;

            Logger.DebugFormat("Rendering to bitmap source: sizeToRenderAtCurrentResolution : {0}, current render resolution: {1}", sizeToRenderAtCurrentResolution, currRes);

            // An infinite limit on either axis falls back to SceneExtensions.MaximumRenderSize. A
            // finite limit is truncated to an integer and capped by that maximum.
            var renderLimit =
                new Size(
                    Math.Min(SceneExtensions.MaximumRenderSize.Width,
                        double.IsPositiveInfinity(limitSize.Width)
                            ? SceneExtensions.MaximumRenderSize.Width
                            : (int)limitSize.Width),
                    Math.Min(SceneExtensions.MaximumRenderSize.Height,
                        double.IsPositiveInfinity(limitSize.Height)
                            ? SceneExtensions.MaximumRenderSize.Height
                            : (int)limitSize.Height));

            Size sizeToRender;
            if (desiredSceneResolution.HasValue)
            {
                // A finer desired resolution enlarges the frame size, e.g. 0.5/0.25 = 2 doubles
                // it. The result is kept only if it fits the limit; otherwise it is shrunk to the
                // limit with the same aspect ratio.
                var desiredSize = sizeToRenderAtCurrentResolution.Multiply(currRes / desiredSceneResolution.Value);
                sizeToRender = desiredSize.Width > renderLimit.Width || desiredSize.Height > renderLimit.Height
                    ? LimitWithGivenAspectRatio(renderLimit, desiredSize.Width / desiredSize.Height)
                    : desiredSize;
            }
            else
                sizeToRender = LimitWithGivenAspectRatio(renderLimit,
                    sizeToRenderAtCurrentResolution.Width / sizeToRenderAtCurrentResolution.Height);

            // Truncates to whole pixels and never goes below 1x1.
            var targetWidth = Math.Max(1, (int)sizeToRender.Width);
            var targetHeight = Math.Max(1, (int)sizeToRender.Height);
            var scaleWidth = targetWidth / sizeToRenderAtCurrentResolution.Width;
            var scaleHeight = targetHeight / sizeToRenderAtCurrentResolution.Height;
            // The smaller of the two scales decides, so the coarser axis sets the reported
            // resolution.
            var effectiveResolution = currRes / Math.Min(scaleWidth, scaleHeight);

            Logger.Info($"Rendering to bitmap source: target width {targetWidth}, height {targetHeight}, res: {effectiveResolution}");

            // The scaling is evaluated for the final pixel size and resolution, then applied to
            // the scene and to the annotations that carry a scale until
            // RestoreOriginalVisualElementScaling runs.
            var scaling = visualElementScaling.Evaluate(new Size(targetWidth, targetHeight), effectiveResolution);
            var originalVisualElementScaling = new Dictionary<int, double>();
            InitializeVisualElementScaling(scaling, originalVisualElementScaling);
            // The camera is computed for the target size and effective resolution rather than for
            // the on-screen view, so the offscreen image keeps the state's zoom and panning.
            var camera = ((IViewModel<IMediaFrameModel>)ViewModel).Model.ComputeCamera(state.Zoom, state.Panning, effectiveResolution,
                new Size(targetWidth, targetHeight));

            // The scene view must be a RenderDeviceWpfDX for the offscreen render call.
            var quatatoScene = (RenderDeviceWpfDX)SceneViewObj;
            // default(Vector) is a zero vector.
            var renderedSceneBitmap = quatatoScene.RenderToBitmapSource(targetWidth, targetHeight, state.Zoom,
                state.Panning, camera, default(Vector));

            // Annotations that support offscreen views are drawn over the rendered scene at the
            // rendered bitmap's size.
            var annotatedImageSource =
                GetAnnotatedImageSource(renderedSceneBitmap, state.Zoom, state.Panning,
                    renderedSceneBitmap.Width, renderedSceneBitmap.Height, effectiveResolution);

            resultingSceneResolution = effectiveResolution;
            // The conversion to Bgr24 drops the alpha channel of the annotated Pbgra32 image.
            var converter = new FormatConvertedBitmap();
            converter.BeginInit();
            converter.Source = annotatedImageSource;
            converter.DestinationFormat = PixelFormats.Bgr24;
            converter.EndInit();
            // Frozen, the bitmap can no longer change and can be read from other threads.
            converter.Freeze();
            image = converter;
            // Puts back the scene and annotation scaling that InitializeVisualElementScaling
            // saved.
            RestoreOriginalVisualElementScaling(originalVisualElementScaling);
        }

        /// <summary>
        /// Fits the target aspect ratio inside the limit so that the binding side touches it. For a
        /// 1000x1000 limit, a ratio of 2 gives 1000x500 and a ratio of 0.5 gives 500x1000.
        /// </summary>
        private static Size LimitWithGivenAspectRatio(Size limitSize, double targetAr)
        {
            var maxAr = limitSize.Width / limitSize.Height;

            return targetAr > maxAr
                ? new Size(limitSize.Width, limitSize.Width / targetAr)
                : new Size(limitSize.Height * targetAr, limitSize.Height);
        }

        #endregion

        #endregion

        #endregion

        #region (Private) Implementation

        #region Properties

        /// <summary>
        /// Logger instance for this
        /// </summary>
        protected ILogger Logger { get; private set; }

        /// <summary>
        /// Protected lock object for this class.
        /// </summary>
        protected object ObjectLock { get; } = new object();

        /// <summary>
        /// Set from PART_Workspace in SceneViewIntoWorkspace. SetWorkspaceChild uses it only when
        /// it is a Decorator.
        /// </summary>
        protected UIElement Workspace { get; private set; }

        /// <summary>
        /// Assigned once per instance by the shared Interlocked counter, so the first instance gets
        /// 1.
        /// </summary>
        protected int InstanceNo { get; } = System.Threading.Interlocked.Increment(ref _instanceCount);
        #endregion

        #region Methods

        /// <summary>
        /// The wrapper is built from OnRenderingStateChanged and a pair of add and remove delegates
        /// for RenderEngine.RenderingStateChanging, and is stored for detaching in Dispose.
        /// </summary>
        private void HookRenderStateChanging()
        {
            _renderingStateHandler =
                WeakEventHandler<MediaFrameViewBase, RenderingStateChangingEventArgs>.Create(
                    OnRenderingStateChanged,
                    h => RenderEngine.RenderingStateChanging += (EventHandler<RenderingStateChangingEventArgs>)h,
                    h => RenderEngine.RenderingStateChanging -= (EventHandler<RenderingStateChangingEventArgs>)h);
        }

        /// <summary>
        /// Source is this control rather than the DataContext, so the bindings hold whatever the
        /// view model is. All three are one-way: the SceneView never writes zoom, range or camera
        /// back.
        /// </summary>
        private void SetSceneViewBindings()
        {
            SceneViewObj.SetBinding(SceneView.ZoomRangeProperty, new Binding("ZoomRange") { Source = this, Mode = BindingMode.OneWay, Converter = new RangeConverter() });
            SceneViewObj.SetBinding(SceneView.ZoomProperty, new Binding("Zoom") { Source = this, Mode = BindingMode.OneWay });
            SceneViewObj.SetBinding(RenderDeviceWpfDX.CameraProperty, new Binding("Camera") { Source = this, Mode = BindingMode.OneWay });
        }

        /// <summary>
        /// Called for single adds, resets and collection swaps alike.
        /// </summary>
        private void TryAddAnnotationAdapter(IAnnotationModel annotation)
        {
            // Quatato adapters take precedence. A WPF view is the fallback, and an annotation that
            // neither factory supports is ignored.
            if (AnnotationQuatatoAdapterFactory.CanCreateAdapterFor(annotation))
            {
                // The new adapter is kept in AnnotationQuatatoAdapters so that removal or a Reset
                // can deactivate it later.
                AnnotationQuatatoAdapters.Add(AnnotationQuatatoAdapterFactory.Create(annotation));
                return;
            }

            if (!AnnotationWpfAdapterFactory.CanCreateAdapterFor(annotation))
                return;

            var view = AnnotationWpfAdapterFactory.Create(annotation);
            _annotationGrid.Children.Add(view);
            // The map entry is how RemoveAnnotationAdapter later finds and removes this view.
            _annotationWpfViews[annotation] = view;
        }

        /// <summary>
        /// Saves each current scale under the object's hash code and then sets every annotation
        /// that carries a scale, and the scene itself, to the given scaling.
        /// </summary>
        private void InitializeVisualElementScaling(double visualElementScaling,
            IDictionary<int, double> originalVisualElementScaling)
        {
            Annotations.OfType<IContainsVisualElementScale>().ForEach(containsVisualElementScale =>
            {
                originalVisualElementScaling[containsVisualElementScale.GetHashCode()] =
                    containsVisualElementScale.VisualElementScale;
                containsVisualElementScale.VisualElementScale = visualElementScaling;
            });

            originalVisualElementScaling[SceneViewObj.Scene.GetHashCode()] = SceneViewObj.Scene.VisualElementScaling;
            SceneViewObj.Scene.VisualElementScaling = visualElementScaling;
        }

        /// <summary>
        /// Reads the saved values back under the same hash-code keys and writes them to the
        /// annotations and the scene.
        /// </summary>
        private void RestoreOriginalVisualElementScaling(IDictionary<int, double> originalVisualElementScaling)
        {
            Annotations.OfType<IContainsVisualElementScale>().ForEach(containsVisualElementScale =>
            {
                var originalScaling = 1.0;
                originalVisualElementScaling.TryGetValue(containsVisualElementScale.GetHashCode(), out originalScaling);
                containsVisualElementScale.VisualElementScale = originalScaling;
            });

            var theScaling = 1.0;
            originalVisualElementScaling.TryGetValue(SceneViewObj.Scene.GetHashCode(), out theScaling);
            SceneViewObj.Scene.VisualElementScaling =
                theScaling;
        }

        /// <summary>
        /// Converts the scene bitmap to Bgr32 and stacks it under a grid of offscreen annotation
        /// views. It lays the stack out at the given size and renders it into a Pbgra32 bitmap with
        /// the source's DPI.
        /// </summary>
        private RenderTargetBitmap GetAnnotatedImageSource(BitmapSource bs, double zoom, Vector panning,
            double width, double height, double effectiveResolution)
        {
            var convertedBitmap = new FormatConvertedBitmap();
            convertedBitmap.BeginInit();
            convertedBitmap.Source = bs;
            convertedBitmap.DestinationFormat = PixelFormats.Bgr32;
            convertedBitmap.EndInit();
            convertedBitmap.Freeze();

            var imageVisual = new Image { Source = convertedBitmap };

            var annotationGrid = new Grid();

            // Annotations without offscreen support are left out of the exported image even when
            // they are shown on screen.
            Annotations.ForEach(annotation =>
            {
                if (!AnnotationWpfAdapterFactory.CanCreateOffscreenAdapterFor(annotation))
                    return;

                var view = AnnotationWpfAdapterFactory.CreateForOffscreen(annotation,
                    new OffscreenRenderingData(effectiveResolution, panning, zoom));
                annotationGrid.Children.Add(view);
            });

            var basicContainerGrid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            basicContainerGrid.Children.Add(imageVisual);
            basicContainerGrid.Children.Add(annotationGrid);

            // The grid is not part of any visual tree, so Measure and Arrange must run here;
            // without that layout it would have no size to render.
            basicContainerGrid.Measure(new Size(width, height));
            basicContainerGrid.Arrange(new Rect(0, 0, width, height));

            // Create a render bitmap and push the surface to it
            var renderBitmap =
                new RenderTargetBitmap(
                    (int)width,
                    (int)height,
                    bs.DpiX,
                    bs.DpiY,
                    PixelFormats.Pbgra32);
            renderBitmap.Render(basicContainerGrid);

            return renderBitmap;
        }

        /// <summary>
        /// Unsubscribes itself on the first Loaded, so the menu is captured only once.
        /// </summary>
        private void PreserveContextMenu(object sender, RoutedEventArgs eventArgs)
        {
            Loaded -= PreserveContextMenu; // only do it on startup not on every load event
            _preservedContextMenu = ContextMenu;
        }

        #endregion

        #endregion
    }
}
