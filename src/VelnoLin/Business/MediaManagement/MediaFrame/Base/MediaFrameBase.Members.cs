/*
 * Holds the state every media frame shares: identity, the shown media, viewport geometry and
 * camera, image settings, focus, annotations, filter chain and interaction. Width, Height, Zoom,
 * Panning and the focus point feed the camera through UpdateCameraInternal, which does nothing
 * until both viewport sides are positive. Persistence goes through ToDto and FromDto, with the
 * viewing state carried as metadata by the static MetaDataMapper. FromDto raises a restoring flag
 * so that assigning the media does not replace restored settings with the media's defaults, and
 * OnRestoreCompleted refreshes the camera afterwards. CopyMapper copies one frame's settings onto
 * another, and the lock guards only the media root field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Visualization;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    public abstract partial class MediaFrameBase
        : 
        NotifyPropertyChangedBase,
        IMediaFrameModelInternal,
        IMediaFrameModel,
        IAnnotationHost,
        IInteractionHost,
        INotifyPropertyChanged,
        IFilterHost,
        IFilterInitialize,
        IIdentifyable,
        IMixinHost,
        IClosable,
        ISessionPersistenceAware
    {
        #region Mapping

        /// <summary>
        /// The persisted layout of a frame's viewing state; V1 and V2 share one map identifier.
        /// </summary>
        [Mapper]
        public static GenericTypeMapper MetaDataMapper { get; private set; }

        /// <summary>
        /// V1 defines its map under this name; it is the same mapper as <see cref="MetaDataMapper"/>.
        /// </summary>
        private static GenericTypeMapper DataMapper => MetaDataMapper;

        /// <summary>
        /// Creates the one shared mapper before any frame exists; its maps are defined separately
        /// in InitializeMapper, V1 before V2.
        /// </summary>
        static MediaFrameBase()
        {
            MetaDataMapper = new GenericTypeMapper();
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            InvokeDefineMapV1();
            InvokeDefineMapV2();
        }

        /// <summary>
        /// Each of these helpers only forwards to the matching V1 method on Lambdas.Instance,
        /// passing the frame, annotation, filter or meta object through unchanged.
        /// </summary>
        private static bool IsMappedAnnotation(IAnnotationModel annotation) => Lambdas.Instance.IsAnnotationMappableV1(annotation);

        private static void AddMappedAnnotation(MediaFrameBase frame, IAnnotationModel annotation) => Lambdas.Instance.AddAnnotationV1(frame, annotation);

        private static bool IsMappedFilter(IFilterChainElement filter) => Lambdas.Instance.IsFilterMappableV1(filter);

        private static void AddMappedFilter(MediaFrameBase frame, IFilterChainElement filter) => Lambdas.Instance.AddFilterV1(frame, filter);

        private static void ClearMappedFilters(MediaFrameBase frame) => Lambdas.Instance.ClearFiltersV1(frame);

        private static void AfterMapFrom(MediaFrameBase frame, MetaObject<MediaFrameBase> meta) => Lambdas.Instance.WriteMappingV1(frame, meta);

        private static void AfterMapTo(MetaObject<MediaFrameBase> meta, MediaFrameBase frame) => Lambdas.Instance.WriteReverseMappingV1(meta, frame);

        /// <summary>
        /// Forwards a media root change to one annotation (see <see cref="MediaChangeClosure"/>).
        /// </summary>
        private static void HandleMediaChange(object annotation, object oldValue, object newValue)
        {
            ((IAnnotationModel)annotation).OnMediaRootChanged((IMediaBaseModel)oldValue, (IMediaBaseModel)newValue);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Services given at construction; the service properties below read through this object on
        /// every access.
        /// </summary>
        private readonly MediaFrameBaseDIArgs _diArgs;
        /// <summary>
        /// Guards only _mediaRoot; the other fields are read and written without it. Derived frames
        /// reach the same object through Lock.
        /// </summary>
        private readonly object _lock = new object();
        private readonly ChangeActionList<IAnnotationModel> _annotations;
        private readonly ChangeActionList<IFilterChainElement> _filters;
        private readonly ILogger _logger;

        /// <summary>
        /// Identity plus one saved previous value; Guid.Empty in the backup means there is nothing
        /// to restore, which is why UpdateGuid refuses the empty Guid.
        /// </summary>
        private Guid _guid;
        private Guid _backupGuid;
        /// <summary>
        /// Same scheme for the key, where 0 stands for both no key and no backup.
        /// </summary>
        private int _key;
        private int _backupKey;
        private IMediaBaseModel _mediaRoot;
        private string _title;
        private LengthUnit _lengthUnit;
        private LogicalUnit _originalLengthUnit;
        private double _width;
        private double _height;
        private double _x;
        private double _y;
        private double _zoom;
        private Vector _panning;
        private CompiledCamera _camera;
        private IFenterixFocusPoint _focusPoint;
        private Size _contentSize;
        private int _padding;
        private double _contrast;
        private double _brightness;
        private double _gamma;
        private bool _applyInversion;
        private bool _applyPseudoColors;
        /// <summary>
        /// Set only once FromDto has mapped persisted metadata; nothing here sets it back to false.
        /// </summary>
        private bool _isRestoreApplied;
        /// <summary>
        /// True only inside FromDto's try block; OnMediaRootChanged checks it to skip applying the
        /// media's defaults.
        /// </summary>
        private bool _isRestoring;
        private IInteraction _interaction;

        #endregion

        #region Constructor

        /// <summary>
        /// Fields are written directly rather than through the setters, so construction raises no
        /// PropertyChanged and triggers no camera update. The ranges must exist before their
        /// DefaultValue is read further down.
        /// </summary>
        protected MediaFrameBase(MediaFrameBaseDIArgs diArgs, IFenterixFocusPoint initialFocusPoint)
        {
            _diArgs = diArgs;
            // The logger stays null when the DI args carry no logger service, and Logger then
            // returns null.
            _logger = diArgs.LoggerService?.GetLogger(GetType());
            // Every new frame starts with a fresh Guid; FromDto replaces it with the persisted
            // one.
            _guid = Guid.NewGuid();
            // Both lists call back into this frame on every change, so they must exist before any
            // annotation or filter is added.
            _annotations = new ChangeActionList<IAnnotationModel>(OnAnnotationCollectionChanged);
            _filters = new ChangeActionList<IFilterChainElement>(OnFilterCollectionChanged);
            MixinContainer = new MixinContainer(this);

            // Contrast and brightness span [-1;1] and gamma [0;1]; zero contrast and brightness
            // and a gamma of 1 are the neutral values (see BCGFilterMapping).
            ContrastRange = RangeWithDefault.Of(-1.0, 1.0, 0.0);
            BrightnessRange = RangeWithDefault.Of(-1.0, 1.0, 0.0);
            GammaRange = RangeWithDefault.Of(0.0, 1.0, 1.0);
            // Zoom ranges from 0 to 10 with 1 as neutral. Width and height default to 0, which
            // leaves the frame without a viewport until a size is set.
            ZoomRange = RangeWithDefault.Of(0.0, 10.0, 1.0);
            WidthRange = RangeWithDefault.Of(0.0, double.MaxValue, 0.0);
            HeightRange = RangeWithDefault.Of(0.0, double.MaxValue, 0.0);
            // X and Y are unbounded in both directions and start at 0.
            XRange = RangeWithDefault.Of(double.MinValue, double.MaxValue, 0.0);
            YRange = RangeWithDefault.Of(double.MinValue, double.MaxValue, 0.0);

            _contrast = ContrastRange.DefaultValue;
            _brightness = BrightnessRange.DefaultValue;
            _gamma = GammaRange.DefaultValue;
            _zoom = ZoomRange.DefaultValue;
            // Lengths start as one unit per pixel, with pixels as the original unit.
            _originalLengthUnit = LogicalUnit.Pixel;
            _lengthUnit = new LengthUnit(1, _originalLengthUnit);
            // Assigned to the field so OnFocusPointChanged does not run from the constructor.
            _focusPoint = initialFocusPoint;

            // The copy map is per instance, so derived constructors can extend it. Title through
            // ApplyPseudoColors are mapped as plain properties; focus point, annotations and
            // filters go through action delegates, each created on first use and then kept in a
            // static field of Lambdas.
            CopyMapper = new TypeMapper();
            CopyMapper.DefineMap<MediaFrameBase>()
                .Prop(frame => frame.Title)
                .Prop(frame => frame.LengthUnit)
                .Prop(frame => frame.Width)
                .Prop(frame => frame.Height)
                .Prop(frame => frame.X)
                .Prop(frame => frame.Y)
                .Prop(frame => frame.Zoom)
                .Prop(frame => frame.Panning)
                .Prop(frame => frame.Contrast)
                .Prop(frame => frame.Brightness)
                .Prop(frame => frame.Gamma)
                .Prop(frame => frame.ApplyInversion)
                .Prop(frame => frame.ApplyPseudoColors)
                .Action(Lambdas.copyFocusPoint ?? (Lambdas.copyFocusPoint = Lambdas.Instance.CopyFocusPoint))
                .Action(Lambdas.copyAnnotations ?? (Lambdas.copyAnnotations = Lambdas.Instance.CopyAnnotations))
                .Action(Lambdas.copyFilters ?? (Lambdas.copyFilters = Lambdas.Instance.CopyFilters));
        }

        #endregion

        #region Services

        /// <summary>
        /// Copies one frame's state onto another (<see cref="CopyTo"/>); derived frames add their own
        /// properties to it in their constructors.
        /// </summary>
        protected TypeMapper CopyMapper { get; }

        /// <summary>
        /// The same object that MediaRoot locks on, for derived frames that need to coordinate with
        /// it.
        /// </summary>
        protected object Lock => _lock;

        protected ILogger Logger => _logger;

        protected IFilterLocator FilterLocator => _diArgs.FilterLocator;

        protected IMediaManager MediaManager => _diArgs.MediaManager;

        public Func<IProgressSequence> ProgressSequenceFactory => _diArgs.ProgressSequenceFactory;

        public MixinContainer MixinContainer { get; }

        #endregion

        #region Identity and persistence

        public Guid Guid => _guid;

        public void ResetGuid()
        {
            // Restores the Guid saved by the last UpdateGuid once; without a backup nothing changes.
            if (_backupGuid == Guid.Empty)
                return;
            // Example: with Guid A, UpdateGuid(B) then ResetGuid gives A again and clears the
            // backup, so a second ResetGuid changes nothing.
            _guid = _backupGuid;
            _backupGuid = Guid.Empty;
        }

        /// <summary>
        /// Only one previous value is kept: from an original A, UpdateGuid(B) then UpdateGuid(C)
        /// leaves backup B, so ResetGuid returns to B, not A. The empty Guid is refused because an
        /// empty backup means none.
        /// </summary>
        public void UpdateGuid(Guid newGuid)
        {
            if (newGuid == Guid.Empty)
                throw new FenterixInvalidArgumentException("The value of the given new Guid for the id is the empty Guid what is not allowed.");
            _backupGuid = _guid;
            _guid = newGuid;
        }

        /// <summary>
        /// Same single-level backup as UpdateGuid; if the key was 0 the backup is 0 too, so a later
        /// ResetKey keeps the new key.
        /// </summary>
        public void UpdateKey(int newKey)
        {
            if (newKey == 0)
                throw new FenterixInvalidArgumentException("The value of the given new key for the id is 0 what is not allowed. Please use ClearKey().");
            _backupKey = _key;
            _key = newKey;
        }

        /// <summary>
        /// Restores the key saved by the last UpdateKey once; with a backup of 0 it does nothing.
        /// </summary>
        public void ResetKey()
        {
            if (_backupKey == 0)
                return;
            _key = _backupKey;
            _backupKey = 0;
        }

        /// <summary>
        /// Removes the key and its backup alike, so a later ResetKey cannot bring an old key back.
        /// </summary>
        public void ClearKey()
        {
            _key = 0;
            _backupKey = 0;
        }

        /// <summary>
        /// The base frame persists only itself; derived frames may yield further objects.
        /// </summary>
        public virtual IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            yield return this;
        }

        public virtual void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
        }

        /// <summary>
        /// Only an attribute declared on the concrete type counts, since inherited ones are not
        /// searched. With it, the DTO stores the attribute's logical identifier as the frame type,
        /// otherwise the assembly-qualified type name. MediaBaseGuid is null while no media is
        /// shown, and the viewing state travels beside the DTO as the metadata MapObject produces
        /// for this frame.
        /// </summary>
        public virtual MediaFramePersistenceBag ToDto()
        {
            var typeKey = GetType().GetCustomAttributes(typeof(MediaFrameDtoTypeKeyAttribute), false).FirstOrDefault();
            var dto = new MediaFrameDto
            {
                Title = Title,
                MediaBaseGuid = MediaRoot?.Guid,
            };
            SetDtoGuid(dto, Guid);
            SetDtoKey(dto, _key);
            SetFrameTypeQualifiedName(dto, typeKey != null ? GetLogicalIdentifier(typeKey) : GetType().AssemblyQualifiedName);

            return new MediaFramePersistenceBag(dto, (MetaObject)MapObject(this));
        }

        /// <summary>
        /// Identity and title are set before the restoring flag. The media is then assigned with
        /// the flag raised, so OnMediaRootChanged leaves settings and filters alone and the
        /// persisted metadata mapped afterwards decides them.
        /// </summary>
        public virtual void FromDto(Guid expextedPatientGuid, MediaFramePersistenceBag persistedFrame)
        {
            var dto = (MediaFrameDto)GetPersistenceDto(persistedFrame);
            _guid = GetDtoGuid(dto);
            _key = GetDtoKey(dto);
            Title = dto.Title;

            _isRestoring = true;
            try
            {
                // A DTO without a media Guid leaves MediaRoot as it was.
                if (dto.MediaBaseGuid.HasValue)
                {
                    var media = MediaManager.GetMediaModel<IMediaBaseModel>(dto.MediaBaseGuid.Value);
                    // A frame restored for another patient than its media now belongs to is not
                    // shown; the workspace reports the media as moved.
                    if (GetPatient(GetRootNode(media)) is IPatientModel patient && AreGuidsDifferent(patient.Guid, expextedPatientGuid))
                        throw new FenterixMediaMovedException(media);
                    // Assigned only after the patient check; a media whose root yields no patient
                    // model passes it.
                    MediaRoot = media;
                }

                // Without metadata the frame keeps its current viewing state and IsRestoreApplied
                // stays false.
                var metadata = (MetaObject)GetPersistenceMetadata(persistedFrame);
                if (metadata != null)
                {
                    // Mapping runs while _isRestoring is still true, so a media change it causes
                    // applies no defaults either.
                    MetaDataMapper.Map(metadata, this);
                    _isRestoreApplied = true;
                }
            }
            finally
            {
                // Cleared in finally so that a thrown FenterixMediaMovedException or mapping error
                // cannot leave later media changes skipping their defaults.
                _isRestoring = false;
            }
        }

        /// <summary>
        /// Recomputes the camera once all restored values are in place.
        /// </summary>
        public virtual void OnRestoreCompleted()
        {
            UpdateCameraInternal();
        }

        public virtual void ReevaluateImageSourceHack()
        {
        }

        public bool IsRestoreApplied => _isRestoreApplied;

        #endregion

        #region Media

        public IMediaBaseModel MediaRoot
        {
            get
            {
                // The lock covers only reading and swapping the field.
                lock (_lock)
                    return _mediaRoot;
            }
            set
            {
                IMediaBaseModel oldValue;
                // Comparison and swap happen together under the lock, so two concurrent sets
                // cannot both see the same old value; the callbacks below run outside it.
                lock (_lock)
                {
                    // The same reference again triggers no callbacks and no notification.
                    if (_mediaRoot == value)
                        return;
                    oldValue = _mediaRoot;
                    _mediaRoot = value;
                }

                // Order: annotations and defaults are updated first, then listeners hear of the
                // change, then the camera is recomputed, since Radius and so Resolution may depend
                // on the media.
                OnMediaRootChanged(oldValue, value);
                RaisePropertyChanged(nameof(MediaRoot));
                UpdateCameraInternal();
            }
        }

        /// <summary>
        /// The base frame accepts no media; derived frames decide.
        /// </summary>
        public virtual bool Accepts(IMediaBaseModel media) => false;

        public virtual bool Accepts(IMediaSummaryContainer mediaSummaryContainer) => false;

        /// <summary>
        /// No memory cost is reported by default.
        /// </summary>
        public virtual IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media) => Enumerable.Empty<MemCostToken>();

        /// <summary>
        /// Called after MediaRoot changed: the annotations learn of the new media, and a new media
        /// (not one being restored) starts with its configured viewing settings and filter chain.
        /// </summary>
        protected virtual void OnMediaRootChanged(IMediaBaseModel oldValue, IMediaBaseModel newValue)
        {
            // The list is copied first so an annotation may change the collection while it is
            // being notified.
            var closure = new MediaChangeClosure { oldValue = oldValue, value = newValue };
            foreach (var annotation in _annotations.ToList())
                closure.ApplyToAnnotation(annotation);

            // Clearing the media or restoring a frame keeps the current settings and filters.
            if (newValue == null || _isRestoring)
                return;

            var configuration = TryGetDefaultFrameConfiguration(newValue);
            if (configuration != null)
            {
                // A null brightness or contrast keeps the current value, but both flags are always
                // overwritten; gamma is left alone.
                Brightness = configuration.Brightness ?? Brightness;
                Contrast = configuration.Contrast ?? Contrast;
                ApplyInversion = configuration.ApplyInversion;
                ApplyPseudoColors = configuration.ApplyPseudoColors;
            }

            // Runs even when the media has no configuration; GetDefaultFilterChain then yields
            // nothing, leaving an empty chain.
            SetFilterChainToDefault();
        }

        /// <summary>
        /// The frame configuration that the acquisition stored with the media, or null.
        /// </summary>
        protected IMediaFrameConfiguration TryGetDefaultFrameConfiguration(IMediaBaseModel media)
        {
            // Null media or media without acquisition info give null.
            var acquisitionInfo = media?.AcquisitionInfo;
            return acquisitionInfo == null ? null : (IMediaFrameConfiguration)GetMediaFrameConfiguration(acquisitionInfo);
        }

        #endregion

        #region Viewing state

        public string Title
        {
            get => _title;
            set => CompareSetRaiseProperty(ref _title, value, () => Title);
        }

        public LengthUnit LengthUnit
        {
            get => _lengthUnit;
            set => CompareSetRaiseProperty(ref _lengthUnit, value, () => LengthUnit);
        }

        public LogicalUnit OriginalLengthUnit
        {
            get => _originalLengthUnit;
            protected set => CompareSetRaiseProperty(ref _originalLengthUnit, value, () => OriginalLengthUnit);
        }

        /// <summary>
        /// Width, Height and Zoom pass OnViewportChanged and Panning passes OnPanningChanged to the
        /// shared setter, which is how those properties refresh the camera; X, Y and the image
        /// settings pass no callback and leave it unchanged.
        /// </summary>
        public double Width
        {
            get => _width;
            set => CompareSetRaiseProperty(ref _width, value, () => Width, OnViewportChanged);
        }

        public RangeWithDefault<double> WidthRange { get; protected set; }

        public double Height
        {
            get => _height;
            set => CompareSetRaiseProperty(ref _height, value, () => Height, OnViewportChanged);
        }

        public RangeWithDefault<double> HeightRange { get; protected set; }

        public double X
        {
            get => _x;
            set => CompareSetRaiseProperty(ref _x, value, () => X);
        }

        public RangeWithDefault<double> XRange { get; protected set; }

        public double Y
        {
            get => _y;
            set => CompareSetRaiseProperty(ref _y, value, () => Y);
        }

        public RangeWithDefault<double> YRange { get; protected set; }

        public double Zoom
        {
            get => _zoom;
            set => CompareSetRaiseProperty(ref _zoom, value, () => Zoom, OnViewportChanged);
        }

        public RangeWithDefault<double> ZoomRange { get; protected set; }

        public Vector Panning
        {
            get => _panning;
            set => CompareSetRaiseProperty(ref _panning, value, () => Panning, OnPanningChanged);
        }

        public CompiledCamera Camera
        {
            get => _camera;
            set
            {
                // Assigned without comparison, so every assignment raises a change notification.
                _camera = value;
                RaisePropertyChanged(nameof(Camera));
            }
        }

        /// <summary>
        /// Millimetres per pixel: the scene's diameter spread over the smaller viewport side at the
        /// current zoom.
        /// </summary>
        public double Resolution => CalculateResolution(Radius, Zoom, Width, Height);

        /// <summary>
        /// Radius of the sphere around the scene extent; 2D frames override it with half their
        /// smaller side.
        /// </summary>
        public virtual double Radius
        {
            // Half the diagonal of the extent's box: an extent of 3 x 4 x 0 has diagonal 5, so
            // radius 2.5. The base Extent is empty, so the base radius is 0.
            get
            {
                var extent = Extent;
                if (extent.IsEmpty)
                    return 0;
                return new Vector3D(extent.SizeX, extent.SizeY, extent.SizeZ).Length / 2;
            }
        }

        public Size ContentSize
        {
            get => _contentSize;
            protected set => CompareSetRaiseProperty(ref _contentSize, value, () => ContentSize);
        }

        public int Padding
        {
            get => _padding;
            set => CompareSetRaiseProperty(ref _padding, value, () => Padding);
        }

        public double Contrast
        {
            get => _contrast;
            set => CompareSetRaiseProperty(ref _contrast, value, () => Contrast);
        }

        public RangeWithDefault<double> ContrastRange { get; protected set; }

        public double Brightness
        {
            get => _brightness;
            set => CompareSetRaiseProperty(ref _brightness, value, () => Brightness);
        }

        public RangeWithDefault<double> BrightnessRange { get; protected set; }

        public double Gamma
        {
            get => _gamma;
            set => CompareSetRaiseProperty(ref _gamma, value, () => Gamma);
        }

        public RangeWithDefault<double> GammaRange { get; protected set; }

        public bool ApplyInversion
        {
            get => _applyInversion;
            set => CompareSetRaiseProperty(ref _applyInversion, value, () => ApplyInversion);
        }

        public bool ApplyPseudoColors
        {
            get => _applyPseudoColors;
            set => CompareSetRaiseProperty(ref _applyPseudoColors, value, () => ApplyPseudoColors);
        }

        /// <summary>
        /// The scene's extent in projection coordinates; empty while the frame shows nothing.
        /// </summary>
        protected virtual Rect3D Extent => Rect3D.Empty;

        /// <summary>
        /// The content's bounds on the canvas, in pixels (empty while there is no view).
        /// </summary>
        protected Rect Roi => TryGetVisualizationInfo() is VisualizationInfoResult info ? GetResultRoi(info) : Rect.Empty;

        public FrameState GetFrameState()
        {
            // Captures size, position, zoom and panning, but none of the image settings.
            return new FrameState(new Size(Width, Height), new Point(X, Y), Zoom, Panning);
        }

        /// <summary>
        /// Applies a state; an undefined size (<see cref="FrameState.Undefined"/>) keeps the current one.
        /// </summary>
        protected void SetFrameState(FrameState state)
        {
            if (!state.Size.IsEmpty)
            {
                // Each setter below may refresh the camera, so applying one state can recompute it
                // several times.
                Width = state.Size.Width;
                Height = state.Size.Height;
            }

            X = state.Position.X;
            Y = state.Position.Y;
            Zoom = state.Zoom;
            Panning = state.Panning;
        }

        /// <summary>
        /// Null while the frame has no viewport to show its content in.
        /// </summary>
        public VisualizationInfoResult TryGetVisualizationInfo()
        {
            // Both viewport sides must be positive; otherwise there is nothing to show.
            if (Width <= 0 || Height <= 0)
                return null;

            var size = new Size(Width, Height);
            var resolution = Resolution;
            // The camera is computed locally; the Camera property is not assigned here.
            var camera = ComputeCamera(Zoom, Panning, resolution, size);
            var extent = Extent;
            // The ROI is the extent projected onto the viewport, and stays empty for an empty
            // extent.
            var roi = extent.IsEmpty ? Rect.Empty : extent.Project(camera.ViewProjectionTransform, camera.ViewPort);
            return new VisualizationInfoResult(size, roi, resolution, Radius);
        }

        public CompiledCamera ComputeCamera(double zoom, Vector panning, double resolution, Size viewportSize)
        {
            UpdateCamera(zoom, panning, resolution, viewportSize, out var viewTransform, out var projectionTransform);
            // The viewport rectangle starts at the origin and spans the given size.
            return new CompiledCamera(viewTransform, projectionTransform, new Rect(viewportSize));
        }

        /// <summary>
        /// The view and projection matrices for the given viewport; the default is the orthographic
        /// camera of 2D frames.
        /// </summary>
        protected virtual void UpdateCamera(double zoom, Vector panning, double resolution, Size viewportSize,
            out Matrix3D viewTransform, out Matrix3D projectionTransform)
        {
            MediaFrameSharedBehavior.GetMatricesFor2DProjectionFrame(resolution, panning, viewportSize, out viewTransform, out projectionTransform);
        }

        /// <summary>
        /// Recomputes <see cref="Camera"/> from the current zoom, panning and viewport; a frame
        /// without a viewport keeps its camera.
        /// </summary>
        protected void UpdateCameraInternal()
        {
            if (Width <= 0 || Height <= 0)
                return;

            var size = new Size(Width, Height);
            Camera = ComputeCamera(Zoom, Panning, Resolution, size);
            // Resolution has no setter and depends on Width, Height, Zoom and Radius, so its
            // change is announced here.
            RaisePropertyChanged(nameof(Resolution));
        }

        private void OnViewportChanged()
        {
            UpdateCameraInternal();
        }

        private void OnPanningChanged()
        {
            UpdateCameraInternal();
            // DisplayFocus is computed on read, so a panning change has to announce it.
            RaisePropertyChanged(nameof(DisplayFocus));
        }

        public Point ProjectionToContent(Point3D p)
        {
            // Uses the stored Camera, which is only as current as the last UpdateCameraInternal
            // that found a positive viewport.
            var projected = ProjectPoint(p, Camera.ViewProjectionTransform, Camera.ViewPort);
            return new Point(projected.X, projected.Y);
        }

        public Point3D ContentToProjection(Point3D p)
        {
            return UnprojectPoint(p, Camera.ViewProjectionTransform, Camera.ViewPort);
        }

        /// <summary>
        /// Frame coordinates span Width x Height, content coordinates the ContentSize.
        /// </summary>
        public Point FrameToContent(Point p)
        {
            // Example: Width 200 and ContentSize.Width 400 map frame x 50 to content x 100. With a
            // zero Width the double division gives infinity or NaN rather than throwing.
            return new Point(p.X * ContentSize.Width / Width, p.Y * ContentSize.Height / Height);
        }

        public Point ContentToFrame(Point p)
        {
            // The inverse scaling: content x 100 maps back to frame x 50 in the example above.
            return new Point(p.X * Width / ContentSize.Width, p.Y * Height / ContentSize.Height);
        }

        public void SetBoundedZoom(double zoom)
        {
            // The zoom is bounded by ZoomRange, 0 to 10 unless a derived frame replaced the range.
            Zoom = ZoomRange.ClampValue(zoom);
        }

        public void BoundedZoomAt(double zoomFactor, Point zoomCenter)
        {
            var info = TryGetVisualizationInfo();
            if (info == null)
            {
                // Without a viewport there is no view to work from, so only the factor is applied:
                // zoom 2 with factor 1.5 gives 3.
                SetBoundedZoom(Zoom * zoomFactor);
                return;
            }

            // The helper computes a new zoom and panning from the current view and zoomCenter; the
            // zoom is clamped to ZoomRange, the panning is taken as returned. Zoom is set first,
            // then panning, each refreshing the camera.
            AdaptationHelper.CalculateBoundedZoomAt(GetResultSize(info), GetResultRoi(info), GetResultRadius(info), GetResultResolution(info),
                Panning, Zoom, zoomFactor, zoomCenter, out var futurePanning, out var futureZoom);
            Zoom = ZoomRange.ClampValue(futureZoom);
            Panning = futurePanning;
        }

        public virtual void SetBoundedPanning(Vector desiredPanning)
        {
            var resolution = Resolution;
            // A zero, infinite or NaN resolution cannot turn the panning difference into pixels,
            // so the panning is set unbounded.
            if (resolution <= 0 || double.IsInfinity(resolution) || double.IsNaN(resolution))
            {
                Panning = desiredPanning;
                return;
            }

            // The difference from the current panning becomes a pixel shift, which BoundedPan then
            // limits.
            var shift = DivideVector(desiredPanning - Panning, resolution);
            BoundedPan(shift.X, shift.Y);
        }

        /// <summary>
        /// Pans by a pixel shift, no further than the content reaches past the viewport.
        /// </summary>
        public void BoundedPan(double xPixels, double yPixels)
        {
            var info = TryGetVisualizationInfo();
            // Without a viewport the pan is dropped, unlike SetBoundedPanning's fallback.
            if (info == null)
                return;

            var size = GetResultSize(info);
            var allowed = AdaptationHelper.ClampPanning(new Vector(xPixels, yPixels), size, GetResultRoi(info));
            // The allowed pixel shift is turned back into a panning change and added to the
            // current panning.
            Panning = AddVectors(Panning, AdaptationHelper.ConvertCanvasShiftToPanning(allowed, size, GetResultRadius(info), Zoom));
        }

        public virtual void Adapt(FrameAdaptMode mode)
        {
            var info = TryGetVisualizationInfo();
            // Adapt and Crop do nothing while the frame has no viewport.
            if (info == null)
                return;

            SetFrameState(AdaptationHelper.ComputeAdaptation(mode, GetFrameState(), info));
        }

        public virtual void Crop(double left, double top, double right, double bottom)
        {
            // Returns before any view info is computed when the margins need no adjustment.
            if (!IsCroppingAdjustmentNecessary(left, top, right, bottom))
                return;

            var info = TryGetVisualizationInfo();
            if (info == null)
                return;

            // The cropped state is applied through SetFrameState like any other state.
            SetFrameState(CropFrameState(GetFrameState(), info, new Thickness(left, top, right, bottom), true));
        }

        public void CopyTo(IMediaFrameModel target)
        {
            // The media comes first, so the copied settings replace the defaults that a new media
            // brings along.
            target.MediaRoot = MediaRoot;
            CopyMapper.Map(this, target);
            // Only a MediaFrameBase target gets its camera recomputed here; other frame models
            // keep theirs.
            if (target is MediaFrameBase frame)
                frame.UpdateCameraInternal();
        }

        #endregion

        #region Focus

        public IFenterixFocusPoint FocusPoint
        {
            get => _focusPoint;
            protected set
            {
                // Compared by reference, so an equal but distinct focus point still counts as a
                // change.
                if (ReferenceEquals(_focusPoint, value))
                    return;
                _focusPoint = value;
                // The frame reacts, refreshing its camera, before listeners hear of the change.
                OnFocusPointChanged();
                RaisePropertyChanged(nameof(FocusPoint));
            }
        }

        /// <summary>
        /// The ray through the focus point that the view shows; restoring it moves the focus.
        /// </summary>
        public SimpleRay3D DisplayFocus
        {
            // Computed on each read; nothing is stored.
            get => CalculateDisplayFocus();
            private set => SetDisplayFocus(value);
        }

        protected virtual SimpleRay3D CalculateDisplayFocus()
        {
            return MediaFrameSharedBehavior.CalculateDefaultDisplayFocus(this);
        }

        public virtual void SetDisplayFocus(SimpleRay3D displayFocus)
        {
            // The base frame uses only the ray's Point.
            SetPosition(displayFocus.Point);
        }

        public void SetPosition(Point3D position)
        {
            // Without a focus point the position is dropped.
            if (FocusPoint == null)
                return;
            // Replaced by the object ChangeFocusPointPosition returns, which goes through the
            // FocusPoint setter and its camera update.
            FocusPoint = (IFenterixFocusPoint)ChangeFocusPointPosition(FocusPoint, position);
        }

        protected virtual void OnFocusPointChanged()
        {
            UpdateCameraInternal();
            RaisePropertyChanged(nameof(DisplayFocus));
        }

        #endregion

        #region Annotations

        public IFenterixReadOnlyList<IAnnotationModel> Annotations => _annotations;

        public virtual bool CanAddAnnotation(IAnnotationModel annotationModel)
        {
            // Rejects null and an annotation already in the list.
            return annotationModel != null && !_annotations.Contains(annotationModel);
        }

        /// <summary>
        /// An annotation that <see cref="CanAddAnnotation"/> rejects is not added.
        /// </summary>
        public void AddAnnotation(IAnnotationModel annotationModel)
        {
            if (!CanAddAnnotationTo(this, annotationModel))
                return;

            // Associated with this frame before it enters the list, so the collection-changed
            // handler sees it already associated.
            AssociateAnnotation(annotationModel, this);
            _annotations.Add(annotationModel);
        }

        public bool RemoveAnnotation(IAnnotationModel annotationModel)
        {
            if (!_annotations.Remove(annotationModel))
                return false;

            // Dissociated only when it was actually in the list.
            annotationModel.AssociateWith(null);
            return true;
        }

        /// <summary>
        /// True when no annotation of the same type as the given one is on the frame yet.
        /// </summary>
        protected bool NotYetAdded(IAnnotationModel annotationModel)
        {
            // Compares exact runtime types, so an annotation whose type derives from one already
            // present still counts as not yet added; an empty list gives true.
            return _annotations.All(annotation => annotation.GetType() != annotationModel.GetType());
        }

        protected bool NoOtherAnnotationWasAddedOfType<TAnnotation>()
        {
            // Unlike NotYetAdded this uses OfType, so annotations of derived types count as well.
            return !_annotations.OfType<TAnnotation>().Any();
        }

        #endregion

        #region Filters

        public IFenterixReadOnlyList<IFilterChainElement> Filters => _filters;

        /// <summary>
        /// True when the active chain holds other view filters than <see cref="GetDefaultFilterChain"/>,
        /// compared in order.
        /// </summary>
        public bool FilterChainDiffersFromDefault
        {
            get
            {
                // Each element is reduced to what the comparison needs; the defaults are resolved
                // again on every read.
                var current = _filters.Select(Lambdas.getFilterToCompare ?? (Lambdas.getFilterToCompare = Lambdas.Instance.GetFilterToCompare)).ToList();
                var defaults = GetDefaultFilterChain().ToList();
                // A different count means a difference at once; two empty chains are equal.
                if (current.Count != defaults.Count)
                    return true;
                var areEqual = Lambdas.areFiltersEqual ?? (Lambdas.areFiltersEqual = Lambdas.Instance.AreFiltersEqual);
                // Otherwise any position whose filters are not equal makes the chains differ.
                return current.Where((filter, index) => !areEqual(filter, defaults[index])).Any();
            }
        }

        public virtual bool CanAdd(IEnumerable<IFenterixViewFilter> filters)
        {
            // The base check rejects only a null sequence.
            return filters != null;
        }

        public virtual void Add(IEnumerable<IFenterixViewFilter> filters)
        {
            if (filters == null)
                throw new ArgumentNullException(nameof(filters));

            var createFilterElement = Lambdas.createFilterElement ?? (Lambdas.createFilterElement = Lambdas.Instance.CreateFilterElement);
            // Null filters are skipped, each other one is wrapped in a chain element, and the list
            // is built before the element overload runs.
            Add(filters.Where(Lambdas.isNotNull ?? (Lambdas.isNotNull = Lambdas.Instance.IsNotNull))
                       .Select(filter => (IFilterChainElement)createFilterElement(filter))
                       .ToList());
        }

        public void Add(IEnumerable<IFilterChainElement> filters)
        {
            if (filters == null)
                throw new ArgumentNullException(nameof(filters));

            // Enumerated once. Handlers are attached before the elements enter the chain, and the
            // settings change is raised once per call, even for an empty sequence.
            var elements = filters.ToList();
            foreach (var element in elements)
                AssignFilterChainEventHandler(element);
            _filters.AddRange(elements);
            OnFilterSettingsChanged();
        }

        public virtual void Remove(IEnumerable<IFenterixViewFilter> filters)
        {
            if (filters == null)
                throw new ArgumentNullException(nameof(filters));

            // Elements are matched by their view filter; every element whose filter is in the set
            // is removed, duplicates included.
            var toRemove = new HashSet<IFenterixViewFilter>(filters);
            // The matches are copied first because _filters changes inside the loop.
            foreach (var element in Enumerable.Where(_filters, element => toRemove.Contains(element.Filter)).ToList())
            {
                DeassignFilterChainEventHandler(element);
                _filters.Remove(element);
            }
            // Raised even when nothing matched.
            OnFilterSettingsChanged();
        }

        /// <summary>
        /// Empties the chain and disposes the view filters it held.
        /// </summary>
        public void ClearFilters()
        {
            // A snapshot is taken, the list is emptied, and then each element of the snapshot is
            // detached and disposed.
            var elements = _filters.ToList();
            _filters.Clear();
            var dispose = Lambdas.disposeFilter ?? (Lambdas.disposeFilter = Lambdas.Instance.DisposeFilter);
            foreach (var element in elements)
            {
                DeassignFilterChainEventHandler(element);
                dispose(element);
            }
            OnFilterSettingsChanged();
        }

        /// <summary>
        /// The view filters that the media's frame configuration asks for and the filter locator
        /// knows.
        /// </summary>
        public virtual IEnumerable<IFenterixViewFilter> GetDefaultFilterChain()
        {
            var configuration = TryGetDefaultFrameConfiguration(MediaRoot);
            // No media configuration, no ViewFilterParameter or no filter locator gives an empty
            // chain.
            if (configuration?.ViewFilterParameter == null || FilterLocator == null)
                return Enumerable.Empty<IFenterixViewFilter>();

            // Handles the locator cannot resolve are dropped; ToList performs the lookups once.
            return configuration.ViewFilterParameter
                .Select(handle => (IFenterixViewFilter)TryGetViewFilterInstance(FilterLocator, handle))
                .Where(filter => filter != null)
                .ToList();
        }

        public void SetFilterChainToDefault()
        {
            // Clears and then adds, so OnFilterSettingsChanged runs twice.
            ClearFilters();
            Add(GetDefaultFilterChain());
        }

        private void OnFilterChainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change of a chain element counts as a settings change.
            OnFilterSettingsChanged();
        }

        #endregion

        #region Interaction

        /// <summary>
        /// Readable only through IInteractionHost.
        /// </summary>
        IInteraction IInteractionHost.Interaction => _interaction;

        public virtual bool CanHandleInteraction(IInteraction interaction)
        {
            // The base frame handles only NoSpecificInteraction.
            return interaction is NoSpecificInteraction;
        }

        /// <summary>
        /// Null ends the current interaction. The frame keeps an interaction that it cannot handle as
        /// well: the workspace hands its interaction to every frame, and the view shows the refusal.
        /// </summary>
        public void SetInteraction(IInteraction interaction)
        {
            var oldInteraction = _interaction;
            // The same instance again raises nothing.
            if (ReferenceEquals(oldInteraction, interaction))
                return;

            _interaction = interaction;
            // The interaction event is raised before PropertyChanged.
            RaiseInteractionChanged(this, oldInteraction, interaction);
            RaisePropertyChanged(nameof(IInteractionHost.Interaction));
        }

        protected virtual void InteractionChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
        }

        #endregion

        #region Closing

        public event EventHandler ModelClosing;

        public virtual IEnumerable<QueryObjection> CanCloseQuery()
        {
            // No objections, so the base frame can always close.
            return Enumerable.Empty<QueryObjection>();
        }

        public virtual void OnClosing()
        {
            // Only raises ModelClosing; the filters are released in OnClosed.
            ModelClosing?.Invoke(this, EventArgs.Empty);
        }

        public virtual void OnClosed()
        {
            // Detaches and disposes every filter element.
            ClearFilters();
        }

        #endregion
    }
}
