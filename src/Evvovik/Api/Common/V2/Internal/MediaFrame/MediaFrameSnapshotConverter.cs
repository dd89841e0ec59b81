/*
 * Converts media frame snapshots between the public API types and the internal media frame models,
 * in both directions. ToFenterix asks MediaFrameHelper for an open frame referenced by the
 * snapshot; if one is found, it passes it through the factory's Copy method, and if not, it
 * creates a new model for the snapshot's subtype. It then applies the shared properties, followed
 * by the subtype-specific ones, to that result. ToApi works the other way: it dispatches on the
 * model's interface type to one builder per snapshot subtype and falls back to an unknown
 * snapshot. Sizes cross the boundary in millimeters, so converting to models divides by resolution
 * and converting to snapshots multiplies by it.
 */
using System;
using System.Windows;
using ApiMediaFrame = Evvovik.Api.Common.V2.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using AdaptationHelper = VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.AdaptationHelper;
using Point3D = System.Windows.Media.Media3D.Point3D;
using FenterixRotation = VelnoLin.Tools.Extensions.Rotation;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    /// <summary>
    /// Holds no state of its own beyond the three collaborators passed to the constructor, so one
    /// instance can convert any number of frames.
    /// </summary>
    internal class MediaFrameSnapshotConverter
    {
        /// <summary>
        /// Creates new models by interface type and copies existing ones for ToFenterix.
        /// </summary>
        private readonly IMediaFrameFactory _mediaFrameFactory;
        /// <summary>
        /// Resolves the snapshot's media root guid to a model in ApplyBasicFrameChanges.
        /// </summary>
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Finds the already open frame that a snapshot refers to.
        /// </summary>
        private readonly MediaFrameHelper _mediaFrameHelper;

        public MediaFrameSnapshotConverter(IMediaFrameFactory mediaFrameFactory, IMediaManager mediaManager, MediaFrameHelper mediaFrameHelper)
        {
            _mediaFrameFactory = mediaFrameFactory;
            _mediaManager = mediaManager;
            _mediaFrameHelper = mediaFrameHelper;
        }

        /// <summary>
        /// Always returns either a fresh model or the result of Copy, with the snapshot's values
        /// written onto it. When an open frame exists, the changes go onto the object that Copy
        /// returns, not onto the object returned by the lookup.
        /// </summary>
        public IMediaFrameModel ToFenterix(ApiMediaFrame.MediaFrameSnapshot frame)
        {
            IMediaFrameModel existingFrame = GetExistingFrame(frame);
            // A new model is created only when no open frame matches ReferencedFrame; otherwise
            // the existing frame's type decides the model type, whatever the snapshot subtype is.
            IMediaFrameModel mediaFrameModel = existingFrame == null ? CreateMediaFrameModel(frame) : _mediaFrameFactory.Copy(existingFrame);
            ApplyFrameChanges(frame, mediaFrameModel);
            return mediaFrameModel;
        }

        /// <summary>
        /// Returns null when the helper finds no open frame; ToFenterix treats null as the signal
        /// to create a new model.
        /// </summary>
        private IMediaFrameModel GetExistingFrame(ApiMediaFrame.MediaFrameSnapshot frame)
        {
            return _mediaFrameHelper.GetOpenMediaFrameModel(frame.ReferencedFrame);
        }

        /// <summary>
        /// The checks are independent ifs rather than else-ifs. If a snapshot type passes more than
        /// one check, each later match replaces the model created earlier, so the last matching
        /// type wins and the earlier models are discarded.
        /// </summary>
        private IMediaFrameModel CreateMediaFrameModel(ApiMediaFrame.MediaFrameSnapshot frame)
        {
            IMediaFrameModel mediaFrameModel = null;
            if (frame is ApiMediaFrame.RasterImageMediaFrameSnapshot)
            {
                mediaFrameModel = _mediaFrameFactory.CreateNew(typeof(IMediaFrameRasterImageModel));
            }

            if (frame is ApiMediaFrame.PanoramaMediaFrameSnapshot)
            {
                mediaFrameModel = _mediaFrameFactory.CreateNew(typeof(IMediaFrameVolPanoramaModel));
            }

            if (frame is ApiMediaFrame.Vol3DMediaFrameSnapshot)
            {
                mediaFrameModel = _mediaFrameFactory.CreateNew(typeof(IMediaFrameVol3DModel));
            }

            if (frame is ApiMediaFrame.VolSliceMediaFrameSnapshot)
            {
                mediaFrameModel = _mediaFrameFactory.CreateNew(typeof(IMediaFrameVolSliceModel));
            }

            if (frame is ApiMediaFrame.ThickSliceMediaFrameSnapshot)
            {
                mediaFrameModel = _mediaFrameFactory.CreateNew(typeof(IMediaFrameVolThickSliceModel));
            }

            if (frame is ApiMediaFrame.CurvedSliceMediaFrameSnapshot)
            {
                mediaFrameModel = _mediaFrameFactory.CreateNew(typeof(IMediaFrameVolSliceCurvedModel));
            }

            // Reached only when the snapshot matched none of the six types, such as an unknown
            // snapshot coming back in.
            if (mediaFrameModel == null)
            {
                throw new NotSupportedException(
                    string.Format(
                        "For the fenterix media frame of type '{0}' no suitable fenterix representation exists.",
                        frame.GetType()));
            }

            return mediaFrameModel;
        }

        /// <summary>
        /// The checks run in order and the first match returns. A model implementing several of
        /// these interfaces is therefore converted by the earliest matching branch. Vol3D is tested
        /// before Panorama here, which is the reverse of the order in CreateMediaFrameModel.
        /// </summary>
        public ApiMediaFrame.MediaFrameSnapshot ToApi(IMediaFrameModel fenterixFrame)
        {
            if (fenterixFrame is IMediaFrameRasterImageModel)
            {
                return CreateRasterImageFrame((IMediaFrameRasterImageModel)fenterixFrame);
            }

            if (fenterixFrame is IMediaFrameVol3DModel)
            {
                return CreateVol3DFrame((IMediaFrameVol3DModel)fenterixFrame);
            }

            if (fenterixFrame is IMediaFrameVolPanoramaModel)
            {
                return CreatePanoramaMediaFrame((IMediaFrameVolPanoramaModel)fenterixFrame);
            }

            if (fenterixFrame is IMediaFrameVolSliceModel)
            {
                return CreateVolSliceMediaFrame((IMediaFrameVolSliceModel)fenterixFrame);
            }

            if (fenterixFrame is IMediaFrameVolThickSliceModel)
            {
                return CreateThickSliceMediaFrame((IMediaFrameVolThickSliceModel)fenterixFrame);
            }

            if (fenterixFrame is IMediaFrameVolSliceCurvedModel)
            {
                return CreateCurvedSliceMediaFrame((IMediaFrameVolSliceCurvedModel)fenterixFrame);
            }

            // Any other model type still converts, carrying only the shared properties, so ToApi
            // does not throw for unrecognised frame types.
            return CreateUnknownMediaFrame(fenterixFrame);
        }

        private void ApplyFrameChanges(ApiMediaFrame.MediaFrameSnapshot frame, IMediaFrameModel mediaFrameModel)
        {
            // Basic changes run first, so the media root, pixel size and zoom are already set on
            // the model before slice presets, thickness, rotation or ROI position are written.
            ApplyBasicFrameChanges(frame, mediaFrameModel);
            ApplySpecificFrameChanges(frame, mediaFrameModel);
        }

        private void ApplySpecificFrameChanges(ApiMediaFrame.MediaFrameSnapshot mediaFrame, IMediaFrameModel mediaFrameModel)
        {
            // Each branch requires both the snapshot subtype and the concrete model class, not
            // just the interface. When the model is some other implementation, the specific values
            // are skipped without any error, and only the basic changes stay applied.
            if (mediaFrame is ApiMediaFrame.Vol3DMediaFrameSnapshot && mediaFrameModel is MediaFrameVol3DModel)
            {
                var vol3DMediaFrameSnapshot = (ApiMediaFrame.Vol3DMediaFrameSnapshot)mediaFrame;
                ((MediaFrameVol3DModel)mediaFrameModel).Rotation = new FenterixRotation(vol3DMediaFrameSnapshot.Rotation.U, vol3DMediaFrameSnapshot.Rotation.V, vol3DMediaFrameSnapshot.Rotation.Z);
            }

            // Thickness is written after the orientation preset is assigned by SetSlice.
            if (mediaFrame is ApiMediaFrame.ThickSliceMediaFrameSnapshot && mediaFrameModel is MediaFrameVolThickSliceModel)
            {
                var thickSliceMediaFrameSnapshot = (ApiMediaFrame.ThickSliceMediaFrameSnapshot)mediaFrame;
                var thickSliceModel = (MediaFrameVolThickSliceModel)mediaFrameModel;
                SetSlice(thickSliceMediaFrameSnapshot, thickSliceModel);
                thickSliceModel.Thickness = thickSliceMediaFrameSnapshot.Thickness;
            }

            // Slice receives an orientation preset, while EffectiveSlice receives the snapshot's
            // own center point and U and V vectors. CreateSlice reads these back as U, V and P.
            if (mediaFrame is ApiMediaFrame.VolSliceMediaFrameSnapshot && mediaFrameModel is MediaFrameVolSliceModel)
            {
                var volSliceMediaFrameSnapshot = (ApiMediaFrame.VolSliceMediaFrameSnapshot)mediaFrame;
                var volSliceModel = (MediaFrameVolSliceModel)mediaFrameModel;
                // The compile-time types pick the vol slice overload of SetSlice, which accepts
                // Axial, Coronal and Sagittal.
                SetSlice(volSliceMediaFrameSnapshot, volSliceModel);
                volSliceModel.EffectiveSlice = new OrientedRectangle
                {
                    P = volSliceMediaFrameSnapshot.Slice.CenterPoint,
                    U = volSliceMediaFrameSnapshot.Slice.U,
                    V = volSliceMediaFrameSnapshot.Slice.V,
                };
            }

            if (mediaFrame is ApiMediaFrame.CurvedSliceMediaFrameSnapshot && mediaFrameModel is MediaFrameVolSliceCurvedModel)
            {
                var curvedSliceMediaFrameSnapshot = (ApiMediaFrame.CurvedSliceMediaFrameSnapshot)mediaFrame;
                var curvedSliceModel = (MediaFrameVolSliceCurvedModel)mediaFrameModel;
                SetSlice(curvedSliceMediaFrameSnapshot, curvedSliceModel);
                // The spline offsets become the ROI position as X, Y and Z.
                // CreateCurvedSliceMediaFrame reads them back from FocusPoint.RoiPosition in the
                // same order.
                curvedSliceModel.SetRoiPosition(new Point3D(
                    curvedSliceMediaFrameSnapshot.SplinePosition.XOffset,
                    curvedSliceMediaFrameSnapshot.SplinePosition.YOffset,
                    curvedSliceMediaFrameSnapshot.SplinePosition.ZOffset));
            }
        }

        /// <summary>
        /// Maps the API orientation to a preset rectangle. Any value other than the three listed
        /// throws NotSupportedException with no message, which aborts ToFenterix after the basic
        /// changes have already been applied to the model.
        /// </summary>
        private static void SetSlice(ApiMediaFrame.VolSliceMediaFrameSnapshot apiFrame, MediaFrameVolSliceModel fenterixFrame)
        {
            switch (apiFrame.SliceOrientation)
            {
                case ApiMediaFrame.SliceOrientationForVolSliceMediaFrame.Axial:
                    fenterixFrame.Slice = OrientedRectangle.Axial;
                    break;
                case ApiMediaFrame.SliceOrientationForVolSliceMediaFrame.Coronal:
                    fenterixFrame.Slice = OrientedRectangle.Coronal;
                    break;
                case ApiMediaFrame.SliceOrientationForVolSliceMediaFrame.Sagittal:
                    fenterixFrame.Slice = OrientedRectangle.Sagittal;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The curved slice variant supports Coronal, FlippedCoronal and Sagittal but not Axial;
        /// other values throw.
        /// </summary>
        private static void SetSlice(ApiMediaFrame.CurvedSliceMediaFrameSnapshot apiFrame, MediaFrameVolSliceCurvedModel fenterixFrame)
        {
            switch (apiFrame.SliceOrientation)
            {
                case ApiMediaFrame.SliceOrientationForCurvedSliceMediaFrame.Coronal:
                    fenterixFrame.Slice = OrientedRectangle.Coronal;
                    break;
                case ApiMediaFrame.SliceOrientationForCurvedSliceMediaFrame.FlippedCoronal:
                    fenterixFrame.Slice = OrientedRectangle.FlippedCoronal;
                    break;
                case ApiMediaFrame.SliceOrientationForCurvedSliceMediaFrame.Sagittal:
                    fenterixFrame.Slice = OrientedRectangle.Sagittal;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// The thick slice variant is the only one that accepts FlippedSagittal as well as Coronal,
        /// FlippedCoronal and Sagittal.
        /// </summary>
        private static void SetSlice(ApiMediaFrame.ThickSliceMediaFrameSnapshot apiFrame, MediaFrameVolThickSliceModel fenterixFrame)
        {
            switch (apiFrame.SliceOrientation)
            {
                case ApiMediaFrame.SliceOrientationForThickSliceMediaFrame.Coronal:
                    fenterixFrame.Slice = OrientedRectangle.Coronal;
                    break;
                case ApiMediaFrame.SliceOrientationForThickSliceMediaFrame.FlippedCoronal:
                    fenterixFrame.Slice = OrientedRectangle.FlippedCoronal;
                    break;
                case ApiMediaFrame.SliceOrientationForThickSliceMediaFrame.Sagittal:
                    fenterixFrame.Slice = OrientedRectangle.Sagittal;
                    break;
                case ApiMediaFrame.SliceOrientationForThickSliceMediaFrame.FlippedSagittal:
                    fenterixFrame.Slice = OrientedRectangle.FlippedSagittal;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        private void ApplyBasicFrameChanges(ApiMediaFrame.MediaFrameSnapshot mediaFrame, IMediaFrameModel mediaFrameModel)
        {
            // The media root is looked up by guid, so a snapshot can point a frame at a different
            // media root than the one it had.
            mediaFrameModel.MediaRoot = _mediaManager.GetMediaModel<IMediaBaseModel>(mediaFrame.MediaRootGuid);

            // Pixel size is the snapshot's millimeter size divided by its resolution, computed
            // once for each dimension. A resolution of zero gives infinite or NaN doubles rather
            // than an exception.
            mediaFrameModel.Width = GetFrameSizeInPixels(mediaFrame).Width;
            mediaFrameModel.Height = GetFrameSizeInPixels(mediaFrame).Height;
            mediaFrameModel.Contrast = mediaFrame.Contrast;
            mediaFrameModel.Brightness = mediaFrame.Brightness;
            mediaFrameModel.Gamma = mediaFrame.Gamma;
            mediaFrameModel.Panning = mediaFrame.Panning;
            // The radius comes from the model itself, read after MediaRoot is assigned. Width and
            // Height must already be set at this point because the zoom calculation uses them
            // together with the snapshot's resolution.
            double radius = mediaFrameModel.TryGetVisualizationInfo().Radius;
            mediaFrameModel.Zoom = AdaptationHelper.CalculateZoomFactor(
                radius,
                mediaFrame.Resolution,
                mediaFrameModel.Width,
                mediaFrameModel.Height);
        }

        /// <summary>
        /// The model's FocusPoint ROI position supplies the spline offsets, which is the reverse of
        /// SetRoiPosition in ApplySpecificFrameChanges.
        /// </summary>
        private ApiMediaFrame.MediaFrameSnapshot CreateCurvedSliceMediaFrame(IMediaFrameVolSliceCurvedModel fenterixFrame)
        {
            var splinePosition = new ApiMediaFrame.Splines.SplinePosition(
                fenterixFrame.FocusPoint.RoiPosition.X,
                fenterixFrame.FocusPoint.RoiPosition.Y,
                fenterixFrame.FocusPoint.RoiPosition.Z);

            // The snapshot resolution comes from the visualization info, while
            // GetFrameSizeInMillimeters uses the model's own Resolution property. A round trip
            // reproduces the same pixel size only when these two values agree.
            return new ApiMediaFrame.CurvedSliceMediaFrameSnapshot(
                fenterixFrame.Guid,
                GetFrameSizeInMillimeters(fenterixFrame),
                fenterixFrame.Panning,
                fenterixFrame.Contrast,
                fenterixFrame.Brightness,
                fenterixFrame.Gamma,
                fenterixFrame.MediaRoot.Guid,
                fenterixFrame.TryGetVisualizationInfo().Resolution,
                CreateSliceOrientation(fenterixFrame),
                splinePosition);
        }

        private ApiMediaFrame.MediaFrameSnapshot CreateThickSliceMediaFrame(IMediaFrameVolThickSliceModel fenterixFrame)
        {
            // Thickness is passed through unchanged; ApplySpecificFrameChanges writes it back
            // directly.
            return new ApiMediaFrame.ThickSliceMediaFrameSnapshot(
                fenterixFrame.Guid,
                GetFrameSizeInMillimeters(fenterixFrame),
                fenterixFrame.Panning,
                fenterixFrame.Contrast,
                fenterixFrame.Brightness,
                fenterixFrame.Gamma,
                fenterixFrame.MediaRoot.Guid,
                fenterixFrame.TryGetVisualizationInfo().Resolution,
                CreateSliceOrientation(fenterixFrame),
                fenterixFrame.Thickness);
        }

        /// <summary>
        /// Compares the model's Slice with each supported preset. Any other rectangle, for example
        /// an Axial preset on a curved slice, throws with the slice's text in the message, so the
        /// whole ToApi call fails.
        /// </summary>
        private static ApiMediaFrame.SliceOrientationForCurvedSliceMediaFrame CreateSliceOrientation(
            IMediaFrameVolSliceCurvedModel frame)
        {
            if (frame.Slice == OrientedRectangle.Coronal)
            {
                return ApiMediaFrame.SliceOrientationForCurvedSliceMediaFrame.Coronal;
            }

            if (frame.Slice == OrientedRectangle.FlippedCoronal)
            {
                return ApiMediaFrame.SliceOrientationForCurvedSliceMediaFrame.FlippedCoronal;
            }

            if (frame.Slice == OrientedRectangle.Sagittal)
            {
                return ApiMediaFrame.SliceOrientationForCurvedSliceMediaFrame.Sagittal;
            }

            throw new NotSupportedException(string.Format("The orientation of the slice in fenterix is not supported. The invalid slice is: '{0}'", frame.Slice));
        }

        /// <summary>
        /// Inverse of the vol slice SetSlice: only the Axial, Coronal and Sagittal presets convert;
        /// anything else throws.
        /// </summary>
        private static ApiMediaFrame.SliceOrientationForVolSliceMediaFrame CreateSliceOrientation(IMediaFrameVolSliceModel frame)
        {
            if (frame.Slice == OrientedRectangle.Axial)
            {
                return ApiMediaFrame.SliceOrientationForVolSliceMediaFrame.Axial;
            }

            if (frame.Slice == OrientedRectangle.Coronal)
            {
                return ApiMediaFrame.SliceOrientationForVolSliceMediaFrame.Coronal;
            }

            if (frame.Slice == OrientedRectangle.Sagittal)
            {
                return ApiMediaFrame.SliceOrientationForVolSliceMediaFrame.Sagittal;
            }

            throw new NotSupportedException(string.Format("The orientation of the slice in fenterix is not supported. The invalid slice is: '{0}'", frame.Slice));
        }

        /// <summary>
        /// Inverse of the thick slice SetSlice, covering all four presets it accepts, including
        /// FlippedSagittal.
        /// </summary>
        private static ApiMediaFrame.SliceOrientationForThickSliceMediaFrame CreateSliceOrientation(IMediaFrameVolThickSliceModel frame)
        {
            if (frame.Slice == OrientedRectangle.Coronal)
            {
                return ApiMediaFrame.SliceOrientationForThickSliceMediaFrame.Coronal;
            }

            if (frame.Slice == OrientedRectangle.FlippedCoronal)
            {
                return ApiMediaFrame.SliceOrientationForThickSliceMediaFrame.FlippedCoronal;
            }

            if (frame.Slice == OrientedRectangle.Sagittal)
            {
                return ApiMediaFrame.SliceOrientationForThickSliceMediaFrame.Sagittal;
            }

            if (frame.Slice == OrientedRectangle.FlippedSagittal)
            {
                return ApiMediaFrame.SliceOrientationForThickSliceMediaFrame.FlippedSagittal;
            }

            throw new NotSupportedException(string.Format("The orientation of the slice in fenterix is not supported. The invalid slice is: '{0}'", frame.Slice));
        }

        private ApiMediaFrame.MediaFrameSnapshot CreateVolSliceMediaFrame(IMediaFrameVolSliceModel fenterixFrame)
        {
            // The slice geometry comes from EffectiveSlice through CreateSlice, and the
            // orientation comes from the Slice preset.
            return new ApiMediaFrame.VolSliceMediaFrameSnapshot(
                fenterixFrame.Guid,
                GetFrameSizeInMillimeters(fenterixFrame),
                fenterixFrame.Panning,
                fenterixFrame.Contrast,
                fenterixFrame.Brightness,
                fenterixFrame.Gamma,
                fenterixFrame.MediaRoot.Guid,
                fenterixFrame.TryGetVisualizationInfo().Resolution,
                CreateSlice(fenterixFrame),
                CreateSliceOrientation(fenterixFrame));
        }

        /// <summary>
        /// Takes the projection interface, so any model exposing EffectiveSlice can supply the U
        /// vector, the V vector and the P point, in the argument order the API Slice expects.
        /// </summary>
        private static ApiMediaFrame.Slice CreateSlice(IMediaFrameVolSliceProjection fenterixFrame)
        {
            return new ApiMediaFrame.Slice(
                fenterixFrame.EffectiveSlice.U,
                fenterixFrame.EffectiveSlice.V,
                fenterixFrame.EffectiveSlice.P);
        }

        /// <summary>
        /// Panorama snapshots carry only the shared properties; ApplySpecificFrameChanges has no
        /// panorama branch.
        /// </summary>
        private ApiMediaFrame.MediaFrameSnapshot CreatePanoramaMediaFrame(IMediaFrameVolPanoramaModel fenterixFrame)
        {
            return new ApiMediaFrame.PanoramaMediaFrameSnapshot(
                fenterixFrame.Guid,
                GetFrameSizeInMillimeters(fenterixFrame),
                fenterixFrame.Panning,
                fenterixFrame.Contrast,
                fenterixFrame.Brightness,
                fenterixFrame.Gamma,
                fenterixFrame.MediaRoot.Guid,
                fenterixFrame.TryGetVisualizationInfo().Resolution);
        }

        private ApiMediaFrame.MediaFrameSnapshot CreateVol3DFrame(IMediaFrameVol3DModel fenterixFrame)
        {
            // MeshOpacity is sent out here, but ApplySpecificFrameChanges writes back only the
            // rotation for Vol3D frames.
            return new ApiMediaFrame.Vol3DMediaFrameSnapshot(
                fenterixFrame.Guid,
                GetFrameSizeInMillimeters(fenterixFrame),
                fenterixFrame.Panning,
                fenterixFrame.Contrast,
                fenterixFrame.Brightness,
                fenterixFrame.Gamma,
                fenterixFrame.MediaRoot.Guid,
                fenterixFrame.TryGetVisualizationInfo().Resolution,
                fenterixFrame.MeshOpacity,
                CreateRotation(fenterixFrame.Rotation));
        }

        /// <summary>
        /// Copies the U, V and Z components in the same order ApplySpecificFrameChanges uses to
        /// rebuild the rotation.
        /// </summary>
        private static ApiMediaFrame.Rotation CreateRotation(FenterixRotation fenterixRotation)
        {
            return new ApiMediaFrame.Rotation(fenterixRotation.U, fenterixRotation.V, fenterixRotation.Z);
        }

        private static ApiMediaFrame.MediaFrameSnapshot CreateRasterImageFrame(IMediaFrameRasterImageModel fenterixFrame)
        {
            return new ApiMediaFrame.RasterImageMediaFrameSnapshot(
                fenterixFrame.Guid,
                GetFrameSizeInMillimeters(fenterixFrame),
                fenterixFrame.Panning,
                fenterixFrame.Contrast,
                fenterixFrame.Brightness,
                fenterixFrame.Gamma,
                fenterixFrame.MediaRoot.Guid,
                fenterixFrame.TryGetVisualizationInfo().Resolution);
        }

        /// <summary>
        /// Used for any model that none of the typed checks in ToApi matched; CreateMediaFrameModel
        /// throws if such a snapshot is converted back.
        /// </summary>
        private static ApiMediaFrame.MediaFrameSnapshot CreateUnknownMediaFrame(IMediaFrameModel fenterixFrame)
        {
            return new ApiMediaFrame.UnknownMediaFrameSnapshot(
                fenterixFrame.Guid,
                GetFrameSizeInMillimeters(fenterixFrame),
                fenterixFrame.Panning,
                fenterixFrame.Contrast,
                fenterixFrame.Brightness,
                fenterixFrame.Gamma,
                fenterixFrame.MediaRoot.Guid,
                fenterixFrame.TryGetVisualizationInfo().Resolution);
        }

        /// <summary>
        /// Converts pixel content size to millimeters by multiplying by the model's resolution. For
        /// example, 240 by 160 at 0.5 gives 120 by 80.
        /// </summary>
        private static Size GetFrameSizeInMillimeters(IMediaFrameModel fenterixFrame)
        {
            double width = fenterixFrame.ContentSize.Width * fenterixFrame.Resolution;
            double height = fenterixFrame.ContentSize.Height * fenterixFrame.Resolution;
            return new Size(width, height);
        }
        
        /// <summary>
        /// Public and static so callers can compute pixel size without a converter instance.
        /// Continuing the example above, 120 by 80 at a resolution of 0.5 gives 240 by 160 pixels
        /// again.
        /// </summary>
        public static Size GetFrameSizeInPixels(ApiMediaFrame.MediaFrameSnapshot mediaFrame)
        {
            double width = mediaFrame.FrameSize.Width / mediaFrame.Resolution;
            double height = mediaFrame.FrameSize.Height / mediaFrame.Resolution;
            return new Size(width, height);
        }
    }
}
