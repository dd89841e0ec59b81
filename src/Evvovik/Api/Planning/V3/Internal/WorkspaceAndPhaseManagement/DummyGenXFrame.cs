/*
 * Wraps a volume model in an object that meets the IMediaFrameModel contract, so code that expects
 * a frame can reach the volume through MediaRoot. The constructor fills a small set of plain
 * auto-properties with fixed values: a new Guid, a title built from it, zero geometry, an empty
 * filter list, zero brightness and contrast, and a gamma of 1. These properties hold whatever is
 * later assigned and raise no change notification. Most behavior members throw
 * NotImplementedException, so callers should construct the frame, then read MediaRoot or the
 * identity and display fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Visualization;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Carries a volume as MediaRoot so it can be passed where an IMediaFrameModel is required. The
    /// only members that can be used are the properties set in the constructor, Filters and
    /// TryGetVisualizationInfo. Every other member throws NotImplementedException, so callers must
    /// not use it for display, annotations, filters, camera or coordinate mapping.
    /// </summary>
    internal class DummyGenXFrame : IMediaFrameModel
    {
        /// <summary>
        /// mediaRoot is stored as given, with no null check, so passing null yields a frame whose
        /// MediaRoot is null.
        /// </summary>
        public DummyGenXFrame(IVolumeModel mediaRoot)
        {
            MediaRoot = mediaRoot;
            // Each instance gets a new Guid, so two frames over the same volume stay distinct.
            // Title appends the Guid, so titles differ too.
            Guid = Guid.NewGuid();
            // Guid's default string form is appended with no separator, so the title is the fixed
            // prefix followed directly by the hyphenated 32-digit Guid.
            Title = "Evvovik Api Planning DummyGenXFrame" + Guid;
            // The frame has zero position and zero size.
            X = 0;
            Y = 0;
            Width = 0;
            Height = 0;
            // An empty filter list with a no-op change callback. The filter methods here all
            // throw, so they cannot add to it.
            Filters = new ChangeActionList<IFilterChainElement>(() => { });
            // Brightness and Contrast start at 0, but BrightnessRange and ContrastRange throw, so
            // callers cannot check these values against a range on this object.
            Brightness = 0;
            Contrast = 0;
            // A gamma of 1 maps each intensity to itself (v^1 = v).
            Gamma = 1;
            // Subscribing an empty handler keeps the event non-null. Nothing in this class raises
            // it.
            PropertyChanged += (sender, args) => { };
        }

        /// <summary>
        /// The constructor takes an IVolumeModel, but the setter accepts any IMediaBaseModel, so
        /// later assignments need not be volumes.
        /// </summary>
        public IMediaBaseModel MediaRoot { get; set; }
        /// <summary>
        /// The private setter fixes the identity after construction, so the Guid and the Guid
        /// inside Title stay in step.
        /// </summary>
        public Guid Guid { get; private set; }
        /// <summary>
        /// Title and the settable numeric properties below are plain auto-properties: an assignment
        /// just stores the value and does not raise PropertyChanged, so listeners never learn of
        /// changes.
        /// </summary>
        public string Title { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// Reading Filters returns the list built in the constructor. FilterChainDiffersFromDefault
        /// and the chain methods throw, so this list is the only filter state a caller can inspect.
        /// </summary>
        public IFenterixReadOnlyList<IFilterChainElement> Filters { get; private set; }
        public double Brightness { get; set; }
        public double Contrast { get; set; }
        public double Gamma { get; set; }
        /// <summary>
        /// Even reading the annotation list throws, so code that merely enumerates a frame's
        /// annotations fails on this object.
        /// </summary>
        public IFenterixReadOnlyList<IAnnotationModel> Annotations { get { throw new NotImplementedException(); } }
        public event PropertyChangedEventHandler PropertyChanged;
        public VelnoLin.Business.MediaManagement.Contracts.BaseTypes.IFenterixFocusPoint FocusPoint { get { throw new NotImplementedException(); } }
        public SimpleRay3D DisplayFocus { get { throw new NotImplementedException(); } }
        public void AddAnnotation(IAnnotationModel annotationModel) { throw new NotImplementedException(); }
        /// <summary>
        /// CanAddAnnotation throws instead of returning false, so asking first does not avoid the
        /// exception that AddAnnotation raises.
        /// </summary>
        public bool CanAddAnnotation(IAnnotationModel annotationModel) { throw new NotImplementedException(); }
        public bool RemoveAnnotation(IAnnotationModel annotationModel) { throw new NotImplementedException(); }
        public bool FilterChainDiffersFromDefault { get { throw new NotImplementedException(); } }
        public IInteraction Interaction { get { throw new NotImplementedException(); } }
        public bool CanHandleInteraction(IInteraction interaction) { throw new NotImplementedException(); }
        public void SetInteraction(IInteraction interaction) { throw new NotImplementedException(); }
        /// <summary>
        /// CanAdd throws rather than returning false, so checking before Add fails the same way Add
        /// does.
        /// </summary>
        public bool CanAdd(IEnumerable<IFenterixViewFilter> filters) { throw new NotImplementedException(); }
        public void Add(IEnumerable<IFenterixViewFilter> filters) { throw new NotImplementedException(); }
        public void Add(IEnumerable<IFilterChainElement> filters) { throw new NotImplementedException(); }
        public void Remove(IEnumerable<IFenterixViewFilter> filters) { throw new NotImplementedException(); }
        public void ClearFilters() { throw new NotImplementedException(); }
        public IEnumerable<IFenterixViewFilter> GetDefaultFilterChain() { throw new NotImplementedException(); }
        public void SetFilterChainToDefault() { throw new NotImplementedException(); }
        /// <summary>
        /// All four coordinate mappings throw, so no point can be converted between projection,
        /// content and frame space through this frame.
        /// </summary>
        public Point ProjectionToContent(Point3D p) { throw new NotImplementedException(); }
        public Point3D ContentToProjection(Point3D p) { throw new NotImplementedException(); }
        public Point FrameToContent(Point p) { throw new NotImplementedException(); }
        public Point ContentToFrame(Point p) { throw new NotImplementedException(); }
        /// <summary>
        /// Both Accepts overloads throw instead of answering, so code that asks a frame whether it
        /// takes some media must not reach this object.
        /// </summary>
        public bool Accepts(IMediaBaseModel media) { throw new NotImplementedException(); }
        public bool Accepts(IMediaSummaryContainer mediaSummaryContainer) { throw new NotImplementedException(); }
        /// <summary>
        /// The MediaRoot setter does not call this method, so assigning MediaRoot directly stores
        /// the media without any memory-cost calculation.
        /// </summary>
        public IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media) { throw new NotImplementedException(); }
        /// <summary>
        /// Returns null instead of throwing, so a caller asking for visualization info gets "none"
        /// and must handle null.
        /// </summary>
        public VisualizationInfoResult TryGetVisualizationInfo() { return null; }
        /// <summary>
        /// ContentSize and Resolution throw, while Width and Height read 0, so only the stored
        /// geometry can be read.
        /// </summary>
        public Size ContentSize { get { throw new NotImplementedException(); } }
        public double Resolution { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Zoom, Panning, Padding and LengthUnit throw on both get and set, so even writing a value
        /// fails.
        /// </summary>
        public double Zoom { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public Vector Panning { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int Padding { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public LengthUnit LengthUnit { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        /// <summary>
        /// Every range property throws. As a result, values assigned to the auto-properties are
        /// kept unchecked; for example, Gamma = -5 is stored as -5.
        /// </summary>
        public RangeWithDefault<double> ContrastRange { get { throw new NotImplementedException(); } }
        public RangeWithDefault<double> BrightnessRange { get { throw new NotImplementedException(); } }
        public RangeWithDefault<double> GammaRange { get { throw new NotImplementedException(); } }
        public LogicalUnit OriginalLengthUnit { get { throw new NotImplementedException(); } }
        public RangeWithDefault<double> WidthRange { get { throw new NotImplementedException(); } }
        public RangeWithDefault<double> HeightRange { get { throw new NotImplementedException(); } }
        public RangeWithDefault<double> XRange { get { throw new NotImplementedException(); } }
        public RangeWithDefault<double> YRange { get { throw new NotImplementedException(); } }
        public RangeWithDefault<double> ZoomRange { get { throw new NotImplementedException(); } }
        public Func<IProgressSequence> ProgressSequenceFactory { get { throw new NotImplementedException(); } }
        public MixinContainer MixinContainer { get { throw new NotImplementedException(); } }
        /// <summary>
        /// GetFrameState throws, so this frame's state cannot be captured for later restore.
        /// </summary>
        public FrameState GetFrameState() { throw new NotImplementedException(); }
        /// <summary>
        /// Both ComputeCamera and the Camera property throw, so no camera can be derived for
        /// rendering the volume through this frame.
        /// </summary>
        public CompiledCamera ComputeCamera(double zoom, Vector panning, double resolution, Size viewportSize) { throw new NotImplementedException(); }
        public void SetDisplayFocus(SimpleRay3D displayFocus) { throw new NotImplementedException(); }
        public void SetBoundedZoom(double zoom) { throw new NotImplementedException(); }
        /// <summary>
        /// The bounded zoom and pan methods throw too, so interactive navigation cannot be applied
        /// here.
        /// </summary>
        public void BoundedZoomAt(double zoomFactor, Point zoomCenter) { throw new NotImplementedException(); }
        public void SetBoundedPanning(Vector desiredPanning) { throw new NotImplementedException(); }
        public void BoundedPan(double xPixels, double yPixels) { throw new NotImplementedException(); }
        public void Adapt(FrameAdaptMode mode) { throw new NotImplementedException(); }
        public void Crop(double left, double top, double right, double bottom) { throw new NotImplementedException(); }
        /// <summary>
        /// CopyTo throws, so this frame's settings cannot be copied into another frame through it.
        /// </summary>
        public void CopyTo(IMediaFrameModel target) { throw new NotImplementedException(); }
        /// <summary>
        /// SetPosition throws, although X and Y can still be assigned directly.
        /// </summary>
        public void SetPosition(Point3D position) { throw new NotImplementedException(); }
        public CompiledCamera Camera { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool ApplyInversion { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool ApplyPseudoColors { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public double Radius { get { throw new NotImplementedException(); } }
        public bool IsRestoreApplied { get { throw new NotImplementedException(); } }
        /// <summary>
        /// Unlike PropertyChanged, no empty handler is attached in the constructor, so ModelClosing
        /// stays null until a caller subscribes. Nothing in this class raises it.
        /// </summary>
        public event EventHandler ModelClosing;
        /// <summary>
        /// CanCloseQuery, OnClosing and OnClosed all throw, so a close sequence that calls them on
        /// this frame stops with an exception.
        /// </summary>
        public IEnumerable<VelnoLin.Tools.ActionQuery.QueryObjection> CanCloseQuery() { throw new NotImplementedException(); }
        public void OnClosing() { throw new NotImplementedException(); }
        public void OnClosed() { throw new NotImplementedException(); }
    }
}
