using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Provides the media frames for the business layer representation of the
    /// Galaxis imaging family. See <see cref="IGalaxisLayout"/>.
    /// </summary>
    internal class GalaxisLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<IGalaxisLayout>, IGalaxisLayout
    {
        /// <summary>
        /// The inspector's panorama region is always rebuilt with this spline thickness, so it
        /// follows the panorama curve itself rather than a band around it.
        /// </summary>
        private const float INSPECTOR_SPLINE_THICKNESS = 0.0F;
        /// <summary>
        /// Sampling value handed to the spline computation factory together with the axial slice's
        /// panorama curve.
        /// </summary>
        private const double SPLINE_COMPUTATION_SAMPLING = 0.4;

        private readonly ISplineComputationFactory _splineComputationFactory;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

        /// <summary>
        /// Initializes a new instance of the <see cref="GalaxisLayoutProvider"/> class.
        /// </summary>
        /// <param name="splineComputationFactory">The spline computation factory.</param>
        /// <param name="frameFactory">Factory for creating media frames.</param>
        /// <param name="notifyPropertyChangedListener">The notify property changed listener.</param>
        /// <param name="loggerService">The logger service.</param>
        public GalaxisLayoutProvider(
            ISplineComputationFactory splineComputationFactory,
            ISidexisMediaFrameFactory frameFactory,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            ILoggerService loggerService)
            : base(frameFactory, loggerService)
        {
            _splineComputationFactory = splineComputationFactory;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
        }

        /// <summary>
        /// Gets the modus for this layout <see cref="Imaging3DLayoutModus.Galaxis" />.
        /// </summary>
        /// <value>The modus for this layout</value>
        public Imaging3DLayoutModus Modus
        {
            // This layout always reports the dual layout modus, whatever volume it was created
            // from.
            get { return Imaging3DLayoutModus.Galaxis; }
        }

        /// <summary>
        /// Gets the minimum width for the <see cref="IMediaFrameModel"/>.
        /// </summary>
        /// <value>The minimum width for the media frame.</value>
        public double MinWidth
        {
            get { return SharedProperties.MinMediaFrameWidth; }
        }

        /// <summary>
        /// Gets the minimum height for the <see cref="IMediaFrameModel"/>.
        /// </summary>
        /// <value>The minimum height for the media frame.</value>
        public double MinHeight
        {
            get { return SharedProperties.MinMediaFrameHeight; }
        }

        /// <summary>
        /// Gets all media frames of this <see cref="IGalaxisLayout"/>.
        /// </summary>
        /// <value>The media frames.</value>
        public IEnumerable<IMediaFrameModel> MediaFrames
        {
            // Builds a new five-element list on each read, in the same fixed order that Restore
            // expects.
            get { return CollectMediaFrames(); }
        }

        /// <summary>
        /// Gets the volume where no slice is explicitly shown (composition of all pixels).
        /// </summary>
        /// <value>The 3D perspective volume.</value>
        public IMediaFrameVol3DModel Perspective3DVolume { get; private set; }

        /// <summary>
        /// Gets the volume with an X-ray axial-view (xy-axis of DICOM) plane.
        /// </summary>
        /// <value>The axial slice volume.</value>
        public IMediaFrameVolSliceProjection AxialSliceVolume { get; private set; }

        /// <summary>
        /// Gets the volume with x-ray non-axial views (vertical plane through x-axis of DICOM).
        /// </summary>
        /// <value>The Tooth-Section-Axis (TSA) volume.</value>
        public IMediaFrameVolSliceCurvedModel TsaVolume { get; private set; }

        /// <summary>
        /// Gets the volume with x-ray non-axial views (vertical plane through x-axis of DICOM).
        /// </summary>
        /// <value>The Lip-Section-Axis (LSA) volume.</value>
        public IMediaFrameVolSliceCurvedModel LsaVolume { get; private set; }

        /// <summary>
        /// Gets the panorama volume, that lets the user define a curve that will define the base
        /// of the displayed slices for a region of interest.
        /// </summary>
        /// <value>The panorama volume.</value>
        public IMediaFrameVolPanoramaModel PanoramaVolume { get; private set; }

        /// <summary>
        /// Gets the panorama inspector, that allows the view of a slice along the affine curve
        /// </summary>
        /// <value>The panorama inspector volume.</value>
        public IMediaFrameVolPanoramaModel PanoramaInspector { get; private set; }

        /// <summary>
        /// Gets or sets the default spline computation for this Galaxis layout.
        /// </summary>
        /// <value>The default spline computation.</value>
        public ISplineComputation DefaultSplineComputation { get; set; }

        /// <summary>
        /// Gets the media frame layout for this display layout
        /// </summary>
        /// <value>The media frame layout.</value>
        public IGalaxisLayout Layout
        {
            get { return this; }
        }

        /// <summary>
        /// Creates the media frames in this layout.
        /// This may potentially throw exceptions coming from lower layers whenever requests are invalid in some way.
        /// </summary>
        /// <param name="volume">The volume to create this layout from.</param>
        /// <returns>The frames of this layout.</returns>
        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume)
        {
            try
            {
                // Order matters: all five frames must exist before InitializeAnnotations runs,
                // because it reads the axial slice's panorama curve and links the TSA, LSA and
                // perspective frames to each other. Adapt is called only after the annotations are
                // attached.
                PanoramaVolume = _frameFactory.CreatePanoramaFrame(volume);
                Perspective3DVolume = _frameFactory.CreatePerspective3DFrame(volume);
                // The factory's planar result is cast to the curved slice model. The cast throws
                // InvalidCastException if the factory returns another kind of frame, and that
                // exception is not caught below.
                TsaVolume = (IMediaFrameVolSliceCurvedModel) _frameFactory.CreatePlanarFrame(volume, (MFTypePlanar) MFTypes.PlanarSliceTSA);
                LsaVolume = (IMediaFrameVolSliceCurvedModel) _frameFactory.CreatePlanarFrame(volume, (MFTypePlanar) MFTypes.PlanarSliceLSA);
                AxialSliceVolume = _frameFactory.CreatePlanarFrame(volume, (MFTypePlanar) MFTypes.PlanarSliceAxial);
                InitializePanoramaInspector(volume);
                InitializeAnnotations();
                LsaVolume.Adapt(FrameAdaptMode.FitRoi);
                TsaVolume.Adapt(FrameAdaptMode.FitRoi);
                AxialSliceVolume.Adapt(FrameAdaptMode.FitRoi);
            }
            catch (FenterixBaseException)
            {
                // On a layer failure the five frame properties are cleared so no half-built layout
                // stays visible, then the exception is rethrown. Other exception types leave
                // whatever was already assigned.
                Perspective3DVolume = null;
                AxialSliceVolume = null;
                PanoramaVolume = null;
                TsaVolume = null;
                LsaVolume = null;
                throw;
            }


            return CollectMediaFrames();
        }


        /// <summary>
        /// Determines whether the required media is available at the volume container to create this layout
        /// </summary>
        /// <param name="volumeContainer">The volume container.</param>
        /// <returns><c>true</c> if this layout can be created; otherwise <c>false</c>.</returns>
        public bool CanCreate(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IVolumeContainer volumeContainer)
        {
            // Mirrors the five frames built in Create and stops at the first kind that cannot be
            // created.
            return _frameFactory.CanCreatePanoramaFrame(volumeContainer)
                   && _frameFactory.CanCreatePerspective3DFrame(volumeContainer)
                   && _frameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar) MFTypes.PlanarSliceTSA)
                   && _frameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar) MFTypes.PlanarSliceLSA)
                   && _frameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar) MFTypes.PlanarSliceAxial);
        }

        /// <summary>
        /// Get the estimated memory cost for creating the frames of this layout.
        /// </summary>
        /// <param name="volume">The volume to create the view from.</param>
        /// <returns>An enumeration of estimated memory costs.</returns>
        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // The panorama cost is counted twice because Create builds two panorama frames: the
            // visible panorama and the hidden inspector. The planar frame the inspector creates to
            // copy brightness, contrast and gamma is not counted.
            return _frameFactory.CalcMemCostCreatePanoramaFrame(volume)
                       .Concat(_frameFactory.CalcMemCostCreatePanoramaFrame(volume)
                                   .Concat(_frameFactory.CalcMemCostCreatePerspective3DFrame(volume))
                                   .Concat(_frameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar) MFTypes.PlanarSliceTSA))
                                   .Concat(_frameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar) MFTypes.PlanarSliceLSA))
                                   .Concat(_frameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar) MFTypes.PlanarSliceAxial)));
        }

        /// <summary>
        /// Restores this layout from the specified <paramref name="mediaFrameModels"/>.
        /// </summary>
        /// <param name="mediaFrameModels">The media frame models.</param>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // Materialises the sequence once, so the indexed reads below do not enumerate it
            // again.
            var frames = mediaFrameModels as IList<IMediaFrameModel> ?? mediaFrameModels.ToList();

            // An empty input leaves the current frames and annotations unchanged.
            if (!frames.Any())
            {
                return;
            }

            // Removes the annotation kinds that InitializeAnnotations adds, so restoring does not
            // stack duplicate linked annotations on saved frames.
            foreach (var imediaFrame in frames)
            {
                RemoveAnnotationType<PanoramaCurveAnnotationModel>(imediaFrame);
                RemoveAnnotationType<RectangleAnnotationModel>(imediaFrame);
                RemoveAnnotationType<FreeHandAnnotationModel>(imediaFrame);
                RemoveAnnotationType<FocusPointAnnotationModel>(imediaFrame);
            }
            // Positions must match the order of CollectMediaFrames: 3D, axial, panorama, TSA, LSA.
            // Fewer than five frames throws, and a frame of the wrong type fails the cast.
            Perspective3DVolume = (IMediaFrameVol3DModel) frames.ElementAt(0);
            AxialSliceVolume = (IMediaFrameVolSliceModel) frames.ElementAt(1);
            PanoramaVolume = (IMediaFrameVolPanoramaModel)frames.ElementAt(2);
            TsaVolume = (IMediaFrameVolSliceCurvedModel) frames.ElementAt(3);
            LsaVolume = (IMediaFrameVolSliceCurvedModel) frames.ElementAt(4);

            InitializeAnnotations();
            // The inspector is rebuilt from the first frame whose media root is a volume. First
            // throws if no frame has one.
            InitializePanoramaInspector(frames.Select(it => it.MediaRoot).OfType<IVolumeModel>().First());
            // Copies the panorama's current view transformation so the rebuilt inspector shows the
            // same view as the restored panorama.
            PanoramaInspector.CustomVolumeViewTransformation = PanoramaVolume.EffectiveVolumeViewTransformation;
        }

        private static void RemoveAnnotationType<T>(IMediaFrameModel m) where T : IAnnotationModel
        {
            // The matches are copied into a list first, so the annotation collection is not
            // changed while it is being enumerated.
            foreach (var panoramaCurveAnnotationModel in m.Annotations.OfType<T>().ToList())
            {
                m.RemoveAnnotation(panoramaCurveAnnotationModel);
            }
        }

        private void InitializePanoramaInspector(IVolumeModel volume)
        {
            var panoramaInspector = _frameFactory.CreatePanoramaFrame(volume);
            // Removes every filter from the inspector panorama.
            panoramaInspector.Remove(panoramaInspector.Filters.Select(i => i.Filter).ToList());
            // This planar frame only supplies the default brightness, contrast and gamma for the
            // inspector.
            var panInspectorPlanarFrame = _frameFactory.CreatePlanarFrame(volume, (MFTypePlanar) MFTypes.PlanarSlice);

            panoramaInspector.Brightness = panInspectorPlanarFrame.Brightness;
            panoramaInspector.Contrast = panInspectorPlanarFrame.Contrast;
            panoramaInspector.Gamma = panInspectorPlanarFrame.Gamma;

            // Rebuilds the inspector region when its focus point changes, but only while the focus
            // point's ROI has a positive thickness. The registration is released by DetachAll in
            // Dispose.
            _notifyPropertyChangedListener.Attach(panoramaInspector, pi => pi.FocusPoint, () =>
            {
                // The cast assumes the inspector's focus point always implements
                // ISplineRoiFocusPoint; any other type throws here.
                if (((ISplineRoiFocusPoint) panoramaInspector.FocusPoint).Roi.Thickness > 0)
                {
                    UpdatePanInspector();
                }
            });

            PanoramaInspector = panoramaInspector;
            // The property is assigned before this call because UpdatePanInspector reads
            // PanoramaInspector.
            UpdatePanInspector();
        }

        private void UpdatePanInspector()
        {
            PanoramaInspector.CustomPanoramaRegion = ((IMediaFrameVolProjection)PanoramaInspector).Volume.PanoramaCurve.ChangeSplineThickness(INSPECTOR_SPLINE_THICKNESS);
        }

        private IEnumerable<IMediaFrameModel> CollectMediaFrames()
        {
            return new List<IMediaFrameModel>
                       {
                           Perspective3DVolume,
                           AxialSliceVolume,
                           PanoramaVolume,
                           TsaVolume,
                           LsaVolume,
                       };
        }

        private void TryAddFocusPointAnnotation()
        {
            // The TSA and LSA frames each show the other's rectangle as a dotted yellow line. The
            // axial view shows both as solid orange, and the 3D view shows the TSA rectangle with
            // a thicker line.
            TryAddAnnotation(LsaVolume, CreateRectangleAnnotationModel(TsaVolume, RectangleAnnotationAppearance.GeometryYellow, DashStyles.Dot, 1));
            TryAddAnnotation(TsaVolume, CreateRectangleAnnotationModel(LsaVolume, RectangleAnnotationAppearance.GeometryYellow, DashStyles.Dot, 1));
            TryAddAnnotation(AxialSliceVolume, CreateRectangleAnnotationModel(TsaVolume, RectangleAnnotationAppearance.GeometryOrange, DashStyles.Solid, 1));
            TryAddAnnotation(AxialSliceVolume, CreateRectangleAnnotationModel(LsaVolume, RectangleAnnotationAppearance.GeometryOrange, DashStyles.Solid, 1));
            TryAddAnnotation(Perspective3DVolume, CreateRectangleAnnotationModel(TsaVolume, RectangleAnnotationAppearance.GeometryOrange, DashStyles.Solid, 4));
        }

        private void TryAddFreeHandAnnotation()
        {
            // Named for the perspective view, but the matrix comes from the LSA frame's view
            // transformation, and all three freehand annotations below use it.
            var perspectiveCoordinateSystemTransform = LsaVolume.EffectiveVolumeViewTransformation.ToMatrix();
            var mediaAnchors =
                DefaultSplineComputation.CreateFreehandAnnotationPoints(LsaVolume.FocusPoint.RoiPosition);

            // Half the LSA region thickness is passed, which suggests an offset on each side of
            // the spline; for a thickness of 10 the value is 5.
            var innerSplineRect = DefaultSplineComputation.CreatePointsForSplineHull(LsaVolume.EffectivePanoramaRegion.Thickness / 2,
                LsaVolume.FocusPoint.Position.Z);

            TryAddAnnotation(Perspective3DVolume, new FreeHandAnnotationModel(mediaAnchors.Select(p => GetTransformedMediaAnchor(p, perspectiveCoordinateSystemTransform)),
                                                                              Colors.Yellow)
            {
                Thickness = 4,
                Guid = new Guid("F53BCD1A-9D0F-41CE-BBD1-99B5ECD092BC")
            });
            TryAddAnnotation(Perspective3DVolume, new FreeHandAnnotationModel(innerSplineRect.Select(p => GetTransformedMediaAnchor(p, perspectiveCoordinateSystemTransform)),
                                                                              Colors.DarkGray)
            {
                Thickness = 2,
                Guid = new Guid("5399F528-3F63-4217-85B3-1B30E9E74407")
            });
            TryAddAnnotation(AxialSliceVolume, new FreeHandAnnotationModel(innerSplineRect.Select(p => GetTransformedMediaAnchor(p, perspectiveCoordinateSystemTransform)),
                                                                           Colors.DarkGray)
            {
                Thickness = 1,
                Guid = new Guid("2647A60E-F1A2-4956-81A3-B8086A2D11B8")
            });
        }

        private static MediaAnchor GetTransformedMediaAnchor(Point3D anchor, Matrix3D matrix)
        {
            // The normal is the view's z axis (0, 0, 1) passed through the same matrix as the
            // point.
            return new MediaAnchor(matrix.Transform(anchor), matrix.Transform(new Vector3D(0, 0, 1)));
        }

        private void InitializeAnnotations()
        {
            // This must run first, because TryAddFreeHandAnnotation uses DefaultSplineComputation.
            InitializeSplineComputation();
            TryAddAnnotation(AxialSliceVolume, new FocusPointAnnotationModel(false, false, false) {Appearance = FocusPointAppearance.Full});
            TryAddAnnotation(TsaVolume, new FocusPointAnnotationModel(true, true, false));
            TryAddAnnotation(LsaVolume, new FocusPointAnnotationModel(true, true, false));
            TryAddFocusPointAnnotation();
            TryAddFreeHandAnnotation();
        }

        private void InitializeSplineComputation()
        {
            DefaultSplineComputation = _splineComputationFactory
                .Create(AxialSliceVolume.Volume.PanoramaCurve,
                        SPLINE_COMPUTATION_SAMPLING);
        }

        /// <summary>
        /// Releases the resources of this layout and detaches all property change registrations.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // Detaches the focus-point handler registered for the panorama inspector.
            _notifyPropertyChangedListener.DetachAll();
        }
    }
}
