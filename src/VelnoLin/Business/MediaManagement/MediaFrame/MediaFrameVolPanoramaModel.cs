/*
 * Shows a volume as a flat panorama along the spline region of interest held by the focus point.
 * The lazily cached Extent rectangle comes from that region: by default the full spline length
 * centred on zero, or, when FitExtentToVolume is set, the part of the spline that
 * EffectiveSplineCalculator keeps. Setting the focus point or changing the fit flag clears that
 * cache. Changes to the panorama region or the volume push the effective region into the focus
 * point and, with fitting on, adapt zoom and panning again. Filter changes go to the base first,
 * then raise this class's own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Dtos;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Processing;
using VelnoLin.Tools;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    [MediaFrameDtoTypeKey("MediaFrameVolPanoramaModel")]
    public class MediaFrameVolPanoramaModel : MediaFrameVolProjection, IMediaFrameVolPanoramaModel
    {
        public delegate void FilterAddedOrRemovedEventHandler(object sender, List<IFenterixViewFilter> filters);

        /// <summary>
        /// Built with getter lambdas, so each calculation reads the current spline, volume extent
        /// and ROI thickness, not values from construction time.
        /// </summary>
        private readonly EffectiveSplineCalculator _effectiveSplineCalculator;

        /// <summary>
        /// Null means the extent is computed again on the next read of Extent.
        /// </summary>
        private Rect3D? _extent;

        private bool _fitExtentToVolume;

        public MediaFrameVolPanoramaModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs, new SplineRoiFocusPoint())
        {
            _effectiveSplineCalculator = new EffectiveSplineCalculator(() => Spline, () => CurveVolumeExtent, () => RoiThickness);
        }

        /// <summary>
        /// Because this event hides the base one with new, handlers attached through a base-typed
        /// reference do not receive what RaiseFilterAddedOrRemoved sends.
        /// </summary>
        public new event FilterAddedOrRemovedEventHandler FilterAddedOrRemoved;

        public bool FitExtentToVolume
        {
            get => _fitExtentToVolume;
            set
            {
                // Setting the same value keeps the cached extent.
                if (value == _fitExtentToVolume) return;

                _fitExtentToVolume = value;
                // CalcExtent takes a different path for each flag value, so the cached rectangle
                // is no longer valid.
                _extent = default;
            }
        }

        public new ISplineRoiFocusPoint FocusPoint
        {
            // The as cast yields null if the base focus point is not a spline ROI focus point, and
            // Spline, RoiThickness and CalcExtent dereference it.
            get => base.FocusPoint as ISplineRoiFocusPoint;
            set
            {
                base.FocusPoint = value;

                // The extent comes from the focus point's ROI, so any new focus point clears it.
                _extent = default;
            }
        }

        public override VolumeProjectionType ProjectionType => VolumeProjectionType.Panorama;

        private PanoramaRegion _customPanoramaRegion;

        /// <summary>
        /// The volume's own panorama region.
        /// </summary>
        public PanoramaRegion DefaultPanoramaRegion => Volume?.PanoramaCurve;

        /// <summary>
        /// A region that replaces the volume's own one in this frame only, e.g. while the curve is
        /// edited; null shows the volume's region.
        /// </summary>
        public PanoramaRegion CustomPanoramaRegion
        {
            get => _customPanoramaRegion;
            set
            {
                if (Equals(_customPanoramaRegion, value))
                    return;
                _customPanoramaRegion = value;
                RaisePropertyChanged(nameof(CustomPanoramaRegion));
                // Listeners see the new custom region before the focus point takes it over in
                // OnPanoramaRegionChanged.
                OnPanoramaRegionChanged();
            }
        }

        public PanoramaRegion EffectivePanoramaRegion => CustomPanoramaRegion ?? DefaultPanoramaRegion;

        /// <summary>
        /// Half the smaller of the spline length and the ROI height; for example a 80 mm spline
        /// with a 30 mm height gives 15.
        /// </summary>
        public override double Radius => Math.Min(Extent.SizeX, Extent.SizeY) / 2.0;

        /// <summary>
        /// When CalcExtent returns null the cache stays null, so each read tries again and returns
        /// Rect3D.Empty until a spline can be computed.
        /// </summary>
        protected override Rect3D Extent => _extent ?? (_extent = CalcExtent()) ?? Rect3D.Empty;

        private SplineBase Spline => FocusPoint.Roi.Spline;

        private Rect3D? CurveVolumeExtent => Volume?.Extent;

        private double? RoiThickness => FocusPoint.Roi.Thickness;

        public void SetRoiPosition(Point3D roiPosition)
        {
            // ChangeRoiPosition gives a new focus point, and assigning it through the setter also
            // clears the cached extent.
            FocusPoint = FocusPoint.ChangeRoiPosition(roiPosition);
        }

        public void RaiseFilterAddedOrRemoved(List<IFenterixViewFilter> filters)
        {
            FilterAddedOrRemoved?.Invoke(this, filters);
        }

        public override void Remove(IEnumerable<IFenterixViewFilter> filters)
        {
            base.Remove(filters);

            // Handlers receive the filters as a list.
            var renderFilters = filters.ToList();

            RaiseFilterAddedOrRemoved(renderFilters);
        }

        public override void Add(IEnumerable<IFenterixViewFilter> filters)
        {
            base.Add(filters);

            var renderFilters = filters.ToList();

            RaiseFilterAddedOrRemoved(renderFilters);
        }

        public override IEnumerable<IFenterixViewFilter> GetDefaultFilterChain()
        {
            var result = base.GetDefaultFilterChain();

            // The lookup can fail and return null; the chain is then used without the filter.
            var unsharpMask =
                FilterLocator.TryGetViewFilterInstance(new UnsharpFilterParameters());

            if (unsharpMask == null)
            {
                Logger.Warn("Could not create instance of unsharp mask filter, omitting...");
            }
            else
            {
                // The unsharp mask follows the base filters, so it comes last in the chain.
                result = result.Append(unsharpMask);
            }

            return result;
        }

        public override bool CanHandleInteraction(IInteraction interaction)
        {
            return base.CanHandleInteraction(interaction) ||
                   ((interaction is BrightnessContrastAdjustmentInteraction) ||
                    (interaction is GrayscaleInteraction));
        }

        public override bool CanAddAnnotation(IAnnotationModel annotationModel)
        {
            // Only 3D orientation indicators are accepted, without asking the base class.
            return annotationModel is IOrientationIndicator3DAnnotationModel;
        }

        public override void OnRestoreCompleted()
        {
            base.OnRestoreCompleted();

            // After a restore the ROI is rebuilt from the effective region and the volume's pose,
            // so a volume must be set by then.
            FocusPoint = FocusPoint.ChangeRegionOfInterest(EffectivePanoramaRegion, Volume.PatientPoseRelativeToDevice);
        }

        public override void Adapt(FrameAdaptMode mode)
        {
            if (FitExtentToVolume)
            {
                // The focus point is moved only when its X/Y position lies outside the extent,
                // tested at depth 0.
                if (!Extent.Contains(FocusPoint.Position.X, FocusPoint.Position.Y, 0.0))
                {
                    var effectiveSpline = _effectiveSplineCalculator.CalculateEffectiveSpline();
                    if (effectiveSpline != null)
                        SetPosition(effectiveSpline.EffectiveSpline.GetPoint(0.5));
                }
                Zoom = AdaptationHelper.CalculateZoomToShowEntireROIFixed(Roi, Resolution,
                    new Size(Width, Height), Radius);
                // Centres the view on the extent; an extent at X -40 with width 70 gives a
                // horizontal pan of -5.
                Panning = new Vector(Extent.X + Extent.SizeX / 2, Extent.Y + Extent.SizeY / 2);
                return;
            }
            // Without fitting, the base class handles adaptation.
            base.Adapt(mode);
        }

        protected override void UpdateCamera(double zoom, Vector panning, double resolution,
            Size viewportSize, out Matrix3D viewTransform, out Matrix3D projectionTransform)
        {
            // The camera is a flat 2D projection built from resolution, panning and viewport size.
            MediaFrameSharedBehavior.GetMatricesFor2DProjectionFrame(resolution, panning, viewportSize,
                out viewTransform, out projectionTransform);
        }

        protected override SimpleRay3D CalculateDisplayFocus()
        {
            return MediaFrameSharedBehavior.CalculateDefaultDisplayFocus(this);
        }

        protected override void OnPanoramaRegionChanged()
        {
            base.OnPanoramaRegionChanged();
            RaisePropertyChanged(nameof(DefaultPanoramaRegion));
            RaisePropertyChanged(nameof(EffectivePanoramaRegion));

            // Assigning through the FocusPoint setter also clears the cached extent, so the fit
            // below uses the new region.
            FocusPoint = FocusPoint.ChangeRegionOfInterest(EffectivePanoramaRegion, Volume.PatientPoseRelativeToDevice);

            if (FitExtentToVolume) Adapt(FrameAdaptMode.ToData);
        }

        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            base.OnVolumeChanged(oldVolume, newVolume);

            // With no new volume the focus point keeps its old region.
            if (newVolume != null)
            {
                FocusPoint = FocusPoint.ChangeRegionOfInterest(EffectivePanoramaRegion, newVolume.PatientPoseRelativeToDevice);

                if (FitExtentToVolume)
                {
                    Adapt(FrameAdaptMode.ToData);
                }
            }
        }

        private Rect3D? CalcExtent()
        {
            var roi = FocusPoint.Roi;
            var roiSizeY = roi.Height;
            var roiSizeZ = roi.Thickness;
            double roiOffsetX, roiSizeX;

            if (FitExtentToVolume)
            {
                var effectiveSpline = _effectiveSplineCalculator.CalculateEffectiveSpline();

                if (effectiveSpline == null)
                    return null;

                // Keeps the kept segment where it lies on the full spline: original 100 mm,
                // cropped 10 mm and effective 70 mm give an offset of -50 + 10 = -40 and a width
                // of 70.
                roiOffsetX = -1.0 * (effectiveSpline.OriginalSplineLengthMm / 2.0) + effectiveSpline.CroppedSplineLengthMm;
                roiSizeX = effectiveSpline.EffectiveSplineLengthMm;
            }
            else
            {
                // Without fitting, the whole spline is shown centred on zero, for example 80 mm
                // from -40 to 40.
                roiSizeX = roi.Spline.GetLength();
                roiOffsetX = -1.0 * (roiSizeX / 2.0);
            }

            // Height and thickness are always centred on zero.
            return new Rect3D(roiOffsetX, -1.0 * (roiSizeY / 2.0), -1.0 * (roiSizeZ / 2.0), roiSizeX, roiSizeY,
                roiSizeZ);
        }

        /// <summary>
        /// Marks this method to run when metadata mappings are set up.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        private static void DefineMapV1()
        {
            // Registers this type for V1 metadata mapping under the given type name.
            MediaFrameBase.MetaDataMapper.DefineMap<MediaFrameVolPanoramaModel>(MapVersion.V1,
                "VelnoLin.Business.Model.MediaFrame.MediaFrameVolPanoramaModel", true);
        }
    }
}
