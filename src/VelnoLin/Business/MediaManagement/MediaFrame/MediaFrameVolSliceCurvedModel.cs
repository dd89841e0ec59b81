/*
 * Shows a curved slice through a volume that follows a spline region of interest held in the
 * frame's focus point. The ROI is rebuilt from the effective panorama region (a custom region if
 * set, otherwise the volume's own) whenever the volume or region changes, or after a restore if it
 * no longer matches. UpdateEffectiveSlice turns the spline normal at the focus position, tilted by
 * the U and V rotations, into the displayed slice. SetDisplayFocus moves the focus onto the spline
 * from a display ray, and SetBoundedPanning keeps the slice edges inside the volume extent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Quatato.Utilities;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// <see cref="IMediaFrameVolSliceCurvedModel"/>
    /// </summary>
    [MediaFrameDtoTypeKey("MediaFrameVolSliceCurvedModel")]
    public class MediaFrameVolSliceCurvedModel : MediaFrameVolSliceProjection, IMediaFrameVolSliceCurvedModel
    {
        /// <summary>
        /// The base receives a new SplineRoiFocusPoint, so the cast in the FocusPoint getter
        /// succeeds unless a different kind of focus point is assigned later.
        /// </summary>
        public MediaFrameVolSliceCurvedModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs, new SplineRoiFocusPoint())
        {
        }

        #region public
        /// <summary>
        /// <see cref="IMediaFrameSplineRoiFocusPoint.FocusPoint"/>
        /// </summary>
        public Contracts.BaseTypes.ISplineRoiFocusPoint FocusPoint
        {
            // The "as" cast yields null if the base holds a focus point that does not implement
            // the spline interface.
            get => base.FocusPoint as Contracts.BaseTypes.ISplineRoiFocusPoint;
            set => base.FocusPoint = value;
        }

        /// <inheritdoc />
        public override VolumeProjectionType ProjectionType
        {
            get => VolumeProjectionType.SliceCurved;
        }

        /// <summary>
        /// Null means EffectivePanoramaRegion falls back to the volume's region.
        /// </summary>
        private Contracts.BaseTypes.PanoramaRegion _customPanoramaRegion;

        /// <summary>
        /// The volume's own panorama region.
        /// </summary>
        public Contracts.BaseTypes.PanoramaRegion DefaultPanoramaRegion => Volume?.PanoramaCurve;

        /// <summary>
        /// A region that replaces the volume's own one in this frame only, e.g. while the curve is
        /// edited; null shows the volume's region.
        /// </summary>
        public Contracts.BaseTypes.PanoramaRegion CustomPanoramaRegion
        {
            get => _customPanoramaRegion;
            set
            {
                // Assigning the same value, including null over null, skips both the notification
                // and the ROI rebuild.
                if (Equals(_customPanoramaRegion, value))
                    return;
                _customPanoramaRegion = value;
                RaisePropertyChanged(nameof(CustomPanoramaRegion));
                // This rebuilds the ROI and reads Volume.PatientPoseRelativeToDevice, so a volume
                // must already be set.
                OnPanoramaRegionChanged();
            }
        }

        public Contracts.BaseTypes.PanoramaRegion EffectivePanoramaRegion => CustomPanoramaRegion ?? DefaultPanoramaRegion;

        /// <inheritdoc />
        public void SetRoiPosition(Point3D roiPosition)
        {
            // ChangeRoiPosition returns the focus point to store, and the setter hands it to the
            // base.
            FocusPoint = FocusPoint.ChangeRoiPosition(roiPosition);
        }

        /// <inheritdoc />
        public override bool CanHandleInteraction(Contracts.Interaction.IInteraction interaction)
        {
            // On top of what the base accepts, the measurement, drawing, text and grayscale
            // interactions listed here are handled.
            return base.CanHandleInteraction(interaction) ||
                   interaction is (Interaction.AngleMeasurementInteraction
                       or Interaction.DistanceMeasurementInteraction
                       or Interaction.FreeLineDrawingInteraction
                       or Interaction.GrayscaleInteraction
                       or Interaction.FreeTextInteraction or Interaction.DensityMeasurementInteraction);
        }

        /// <inheritdoc />
        public override void SetDisplayFocus(SimpleRay3D displayFocus)
        {
            var spline = FocusPoint.Roi.Spline;
            var normal = displayFocus.Direction;

            // Get the intersections with the longitudinal and transversal planes
            var p = displayFocus.Point;
            // The original height is kept so it can be restored on the new focus position after
            // the search runs with Z set to zero.
            var focusZ = displayFocus.Point.Z;
            p.Z = 0;

            IList<RayHit> hs;
            // Both coronal orientations use the same search: the normal becomes the horizontal
            // vector perpendicular to the display direction, e.g. direction (1,0,0) gives (0,0,1)
            // x (1,0,0) = (0,1,0).
            if (Slice.Equals(OrientedRectangle.FlippedCoronal))
            {
                normal = Vector3D.CrossProduct(new Vector3D(0, 0, 1), displayFocus.Direction);
                hs = GetRaysToTransversalPlane(p, displayFocus.Direction, spline, FocusPoint.Roi.Thickness / 2);
            }
            else
            {
                if (Slice.Equals(OrientedRectangle.Coronal))
                {
                    normal = Vector3D.CrossProduct(new Vector3D(0, 0, 1), displayFocus.Direction);
                    hs = GetRaysToTransversalPlane(p, displayFocus.Direction, spline, FocusPoint.Roi.Thickness / 2);
                }
                else
                {
                    // Other orientations keep the display direction as the normal and look for
                    // spline segments crossing the plane through p.
                    hs = GetRaysToLongitudinalPlane(p, displayFocus.Direction, spline, FocusPoint.Roi.Thickness / 2);
                }
            }

            // With no hit, the focus position stays as it was, but panning is still updated below.
            if (hs.Any())
            {
                // Get the one whose direction is closest to perpendicular to the normal
                var bestHit = hs.MinBy(ray => Math.Abs(Vector3D.DotProduct(ray.RayDir, normal)));

                // Update the focus position
                var z = bestHit.RayOrigin + bestHit.RayDir * bestHit.DistanceToHit;
                // The hit point lies on a sample ray; its height is replaced by the height of the
                // display focus.
                z.Z = focusZ;
                FocusPoint = FocusPoint.ChangePosition(z);
            }

            // Panning comes from the unmodified display point, not from the hit point.
            var vp = PatientToProjection(displayFocus.Point);
            Panning = new Vector(vp.X, vp.Y);
        }
        #endregion


        #region protected
        /// <inheritdoc />
        public override void OnRestoreCompleted()
        {
            var roi = FocusPoint.Roi;
            var region = EffectivePanoramaRegion;
            // The ROI counts as current only if thickness, height, normal offset and every control
            // point match the region, with control points compared in order and in equal number.
            var upToDate = roi.Thickness.AlmostEqual(region.Thickness)
                           && roi.Height.AlmostEqual(region.Height)
                           && roi.RoiOffsetNormal.AlmostEqual(region.SplineRoiOffset)
                           && roi.Spline.ControlPoints.SequenceEqual(region.Spline.TransformedControlPoints);
            if (!upToDate)
            {
                // Here the inverse of the patient pose is passed, unlike the calls in
                // OnVolumeChanged and OnPanoramaRegionChanged.
                FocusPoint = FocusPoint.ChangeRegionOfInterest(EffectivePanoramaRegion, Volume.PatientPoseRelativeToDevice.Inverse());
            }

            // The base runs after the ROI has been synchronised.
            base.OnRestoreCompleted();
        }

        /// <inheritdoc />
        protected override void UpdateEffectiveSlice()
        {
            // A null focus point or a null ROI both fall back to the plain slice.
            switch (FocusPoint?.Roi)
            {
                case null:
                    EffectiveSlice = Slice;
                    break;
                default:
                    // Get position on spline, evaluate rotation
                    var d = FocusPoint.Roi.RoiToWorld(FocusPoint.RoiPosition);
                    var work = FocusPoint.Roi.Spline;
                    // The ROI X coordinate is converted to a spline parameter so the normal is
                    // taken at the focus position along the curve.
                    var evalBase = FocusPoint.Roi.RoiCoordToSplineParam(FocusPoint.RoiPosition.X);

                    var normal = SplineNormalToSliceU(work.GetNormal(evalBase));

                    // U and V are brought into world space by the ROI's current transform before
                    // rotating.
                    var trans = FocusPoint.Roi.CurrentTransform.GetFinalMatrix();
                    var du = trans.Transform(normal);
                    var dv = trans.Transform(Slice.V);

                    // AxisAngleRotation3D takes its angle in degrees; turning V about du by
                    // Rotation.U yields the tilted tangent.
                    var rotU = new RotateTransform3D(new AxisAngleRotation3D(du, Rotation.U), d);
                    var tangent = rotU.Transform(dv);
                    var rotationCenter = rotU.Transform(FocusPoint.Roi.RoiToWorld(FocusPoint.RoiPosition));

                    // The second rotation turns du about the tilted tangent by Rotation.V, giving
                    // the slice normal n; t completes the frame.
                    var rotV = new RotateTransform3D(new AxisAngleRotation3D(tangent, Rotation.V), d);
                    var n = rotV.Transform(du);
                    var t = Vector3D.CrossProduct(n, tangent);
                    var center = rotV.Transform(rotationCenter);
                    // The centre is shifted along t so that its component along t matches that of
                    // d.
                    var rotationCorrection = center + Vector3D.DotProduct(t, d - center) * t;

                    var plane = new OrientedPlane(rotationCorrection, n, tangent);

                    var origin = rotV.Transform(rotU.Transform(new Point3D()));
                    // The slice origin P is where a ray from the twice-rotated world origin, cast
                    // along the plane normal, meets the plane.
                    Intersectiond.RayPlane(origin, plane.DirN, rotationCorrection, plane.DirN, out var intersectionPoint, out _);

                    EffectiveSlice = new OrientedRectangle()
                    {
                        U = plane.DirU,
                        V = plane.DirV,
                        P = intersectionPoint
                    };

                    break;
            }
        }

        /// <inheritdoc />
        protected override void OnVolumeChanged(Contracts.MediaBase.IVolumeModel oldVolume,
            Contracts.MediaBase.IVolumeModel newVolume)
        {
            // A null volume returns before the base is called, so the frame keeps its previous
            // state.
            if (newVolume is null) return;

            base.OnVolumeChanged(oldVolume, newVolume);

            FocusPoint = FocusPoint.ChangeRegionOfInterest(EffectivePanoramaRegion,
                newVolume.PatientPoseRelativeToDevice);
        }

        /// <inheritdoc />
        protected override void OnPanoramaRegionChanged()
        {
            base.OnPanoramaRegionChanged();
            // DefaultPanoramaRegion reads from the volume, so both derived properties are reported
            // as changed along with the ROI rebuild.
            RaisePropertyChanged(nameof(DefaultPanoramaRegion));
            RaisePropertyChanged(nameof(EffectivePanoramaRegion));

            FocusPoint = FocusPoint.ChangeRegionOfInterest(EffectivePanoramaRegion, Volume.PatientPoseRelativeToDevice);
        }

        /// <inheritdoc />
        public override void SetBoundedPanning(Vector desiredPanning)
        {
            // These are the full world extents of the view, e.g. Resolution 0.2 and Width 500 give
            // 100 units along U, 50 on each side of P.
            var scaleU = EffectiveSlice.U * Resolution * Width;
            var scaleV = EffectiveSlice.V * Resolution * Height;

            // The edges are computed at the desired panning, so the test is against where the view
            // would be after panning.
            var pVMin = EffectiveSlice.P - scaleV * 0.5 + EffectiveSlice.V * desiredPanning.Y;
            var pVMax = EffectiveSlice.P + scaleV * 0.5 + EffectiveSlice.V * desiredPanning.Y;
            var pUMin = EffectiveSlice.P - scaleU * 0.5 + EffectiveSlice.U * desiredPanning.X;
            var pUMax = EffectiveSlice.P + scaleU * 0.5 + EffectiveSlice.U * desiredPanning.X;

            // The sign of the change picks the edge to test: moving towards positive X tests the
            // max U edge, and a zero change tests both. Each axis is accepted or kept
            // independently.
            var delta = desiredPanning - Panning;
            var newPanning = Panning;

            if (delta.X >= 0 && Volume.Extent.Contains(pUMax))
            {
                newPanning.X = desiredPanning.X;
            }

            if (delta.X <= 0 && Volume.Extent.Contains(pUMin))
            {
                newPanning.X = desiredPanning.X;
            }

            if (delta.Y >= 0 && Volume.Extent.Contains(pVMax))
            {
                newPanning.Y = desiredPanning.Y;
            }

            if (delta.Y <= 0 && Volume.Extent.Contains(pVMin))
            {
                newPanning.Y = desiredPanning.Y;
            }

            Panning = newPanning;
        }
        #endregion


        #region private
        /// <summary>
        /// Collects the sampled spline rays that hit the given plane within the thickness
        /// </summary>
        private static IList<RayHit> GetRaysToTransversalPlane(Point3D point, Vector3D normal, SplineBase spline, double thickness)
        {
            // Each sample except the last casts a ray along its normal to the plane; with fewer
            // than two samples the list is empty.
            var hitRays = new List<RayHit>();

            // Compute intersection points with the roi spline
            for (var i = 0; i < spline.SampledPoints.Count - 1; i++)
            {
                // Distance to the plane
                if (!Intersectiond.RayPlane(spline.SampledPoints[i], spline.SampledNormals[i], point, normal, out _, out var rayDistance)) continue;
                // The thickness passed in is half the ROI thickness, so hits must lie strictly
                // inside it on either side.
                if (Math.Abs(rayDistance) >= thickness) continue;

                // Legit ray
                hitRays.Add(new RayHit(spline.SampledPoints[i], spline.SampledNormals[i], rayDistance));
            }

            return hitRays;
        }

        /// <summary>
        /// Collects the sampled spline rays whose segments cross the given plane
        /// </summary>
        private static IList<RayHit> GetRaysToLongitudinalPlane(Point3D point, Vector3D normal, SplineBase spline, double thickness)
        {
            var hitRays = new List<RayHit>();

            // Compute intersection points of the spline segments with the given plane.
            for (var i = 0; i < spline.SampledPoints.Count - 1; i++)
            {
                // The segment points from sample i+1 back to sample i, and its length sets the
                // tolerance below.
                var direction = spline.SampledPoints[i] - spline.SampledPoints[i + 1];
                var dist = direction.Length;
                direction.Normalize();

                // Distance to the 3D segment
                if (!Intersectiond.RayPlane(spline.SampledPoints[i], direction, point, normal, out _, out var rayDistance)) continue;
                // A crossing more than three segment lengths away is rejected.
                if (Math.Abs(rayDistance) >= 3 * dist) continue;

                // Legit ray, signed distance from the sample point clamped to the thickness.
                var split = point - spline.SampledPoints[i];
                // The stored distance is the sample-to-point length capped at thickness, negated
                // when the point lies behind the sample normal; e.g. a length of 4 with thickness
                // 1.5 gives ±1.5.
                var splitLen = Math.Min(split.Length, thickness);
                if (Vector3D.DotProduct(split, spline.SampledNormals[i]) < 0)
                    splitLen = -splitLen;

                // SetDisplayFocus places the new focus at the sample point plus its normal times
                // this signed length.
                hitRays.Add(new RayHit(spline.SampledPoints[i], spline.SampledNormals[i], splitLen));
            }

            return hitRays;
        }
        #endregion

        /// <summary>
        /// Map initializer.
        /// </summary>
        [MapperInitialization]
        static void InitializeMapper()
        {
            // Called through the MapperInitialization attribute; it registers the version 1
            // mapping.
            DefineMapV1();
        }

        /// <summary>
        /// Turns a spline normal into the slice U direction: flipped coronal negates it and then
        /// crosses it with V, coronal only crosses it with V, sagittal only negates it, and every
        /// other orientation returns it unchanged.
        /// </summary>
        private Vector3D SplineNormalToSliceU(Vector3D normal)
        {
            if (Slice.Equals(OrientedRectangle.FlippedCoronal))
            {
                normal = -normal;
                normal = Vector3D.CrossProduct(normal, Slice.V);
            }
            else
            {
                if (Slice.Equals(OrientedRectangle.Coronal))
                {
                    normal = Vector3D.CrossProduct(normal, Slice.V);
                }
                else
                {
                    if (Slice.Equals(OrientedRectangle.Sagittal))
                    {
                        normal = -normal;
                    }
                }
            }

            return normal;
        }

        #region helper
        private static void DefineMapV1()
        {
            // Registers this type under mapping version 1 with the given type name string.
            VelnoLin.Business.MediaManagement.MediaFrame.Base.MediaFrameBase.MetaDataMapper
                .DefineMap<MediaFrameVolSliceCurvedModel>(1, "VelnoLin.Business.Model.MediaFrame.MediaFrameVolSliceCurvedModel", true);
        }
        #endregion
    }
}
