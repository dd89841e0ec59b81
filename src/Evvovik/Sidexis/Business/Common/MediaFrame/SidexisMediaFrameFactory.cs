/*
 * Builds media frames through an underlying IMediaFrameFactory after choosing the frame type with
 * MFTypeConfiguration. An entry point either detects a type from the model or summary container
 * alone, or refines a requested MFType into an inner type. That inner type is converted to a
 * volume projection type for the underlying factory. Availability checks return false when no type
 * resolves, while cost and creation methods throw FenterixInvalidArgumentException. The typed
 * helpers pass fixed MFTypes values or a given planar type into the general overloads and cast the
 * result. A slice-projection frame gets its Slice from the planar type's oriented rectangle.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Memory;

namespace Evvovik.Sidexis.Business.Common.MediaFrame
{
    public class SidexisMediaFrameFactory : ISidexisMediaFrameFactory
    {
        private readonly IMediaFrameFactory _fenterixFactory;
        private readonly MFTypeConfiguration _mfTypeConfiguration;

        public SidexisMediaFrameFactory(IMediaFrameFactory fenterixFactory, MFTypeConfiguration mfTypeConfiguration)
        {
            _fenterixFactory = fenterixFactory;
            _mfTypeConfiguration = mfTypeConfiguration;
        }

        public bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer)
        {
            MFType type;

            // Type detection happens twice: here without a requested type, then inside the typed
            // overload, which refines the detected type and asks the underlying factory.
            return _mfTypeConfiguration.TryDetermineMFType(mediaSummaryContainer, out type) && CanCreateFrame(mediaSummaryContainer, type);
        }

        /// <summary>
        /// Throws FenterixInvalidArgumentException when no frame type can be found for the model.
        /// </summary>
        public IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model)
        {
            MFType type;

            if (!_mfTypeConfiguration.TryDetermineMFType(model, out type))
            {
                throw new FenterixInvalidArgumentException("Cannot construct media frame for model type " + model);
            }

            return CalcMemCostCreateFrame(model, type);
        }

        /// <summary>
        /// Unlike CanCreateFrame, a model whose type cannot be detected throws here instead of
        /// returning false.
        /// </summary>
        public IMediaFrameModel CreateFrame(IMediaBaseModel model)
        {
            MFType type;

            if (!_mfTypeConfiguration.TryDetermineMFType(model, out type))
            {
                throw new FenterixInvalidArgumentException("Cannot construct media frame for model type " + model);
            }

            return CreateFrame(model, type);
        }

        public bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer, MFType type)
        {
            MFType innerType;

            // The inner type can differ from the requested type, and only the inner type's
            // projection type reaches the underlying factory.
            return _mfTypeConfiguration.TryDetermineMFType(mediaSummaryContainer, type, out innerType) && _fenterixFactory.CanCreateNewAndSetMedia(mediaSummaryContainer,
                                                                                                                                                innerType.ToVolumeProjectionType());
        }

        public bool CanCreateFrame(IMediaBaseModel model, MFType type)
        {
            MFType innerType;

            return _mfTypeConfiguration.TryDetermineMFType(model, type, out innerType) && _fenterixFactory.CanCreateNewAndSetMedia(model, innerType.ToVolumeProjectionType());
        }

        public IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model, MFType type)
        {
            MFType innerType;

            if (!_mfTypeConfiguration.TryDetermineMFType(model, type, out innerType))
            {
                throw new FenterixInvalidArgumentException("Cannot construct media frame for model type " + model);
            }

            // The cost is computed from the same inner type that CreateFrame resolves for this
            // model and type, so the estimate and the later creation use the same projection type.
            return _fenterixFactory.CalcCreateNewAndSetMediaMemCost(model, innerType.ToVolumeProjectionType());
        }

        /// <summary>
        /// Throws FenterixInvalidArgumentException when the requested type cannot be resolved for this
        /// model.
        /// </summary>
        public IMediaFrameModel CreateFrame(IMediaBaseModel model, MFType type)
        {
            MFType innerType;

            if (!_mfTypeConfiguration.TryDetermineMFType(model, type, out innerType))
            {
                throw new FenterixInvalidArgumentException("Cannot construct media frame for model type " + model);
            }

            var mediaFrame = _fenterixFactory.CreateNewAndSetMedia(model, innerType.ToVolumeProjectionType());

            // Only slice-projection frames need further setup; the other frame kinds are returned
            // as the underlying factory built them.
            var volSliceProjectionModel = mediaFrame as IMediaFrameVolSliceProjection;

            if (volSliceProjectionModel != null)
            {
                // A slice-projection frame is taken to come from a planar inner type; any other
                // inner type here makes this cast throw InvalidCastException.
                volSliceProjectionModel.Slice = GetSliceOrientation((MFTypePlanar)innerType);
            }

            return mediaFrame;
        }

        public IEnumerable<MemCostToken> CalcMemCostCreateRasterImageFrame(IRasterImageModel model)
        {
            return CalcMemCostCreateFrame(model, MFTypes.RasterImage);
        }

        public IMediaFrameRasterImageModel CreateRasterImageFrame(IRasterImageModel model)
        {
            // The cast relies on the underlying factory returning the matching frame interface for
            // RasterImage; a different result throws InvalidCastException.
            return (IMediaFrameRasterImageModel)CreateFrame(model, MFTypes.RasterImage);
        }

        public bool CanCreatePerspective3DFrame(IVolumeContainer volumeContainer)
        {
            return CanCreateFrame(volumeContainer, MFTypes.Perspective3D);
        }

        public IEnumerable<MemCostToken> CalcMemCostCreatePerspective3DFrame(IVolumeModel model)
        {
            return CalcMemCostCreateFrame(model, MFTypes.Perspective3D);
        }

        public IMediaFrameVol3DModel CreatePerspective3DFrame(IVolumeModel model)
        {
            return (IMediaFrameVol3DModel)CreateFrame(model, MFTypes.Perspective3D);
        }

        public bool CanCreatePlanarFrame(IVolumeContainer volumeContainer, MFTypePlanar type)
        {
            // The MFTypePlanar is passed on as its base MFType, so it goes through the same
            // refinement as any other requested type.
            return CanCreateFrame(volumeContainer, type);
        }

        public IEnumerable<MemCostToken> CalcMemCostCreatePlanarFrame(IVolumeModel model, MFTypePlanar type)
        {
            return CalcMemCostCreateFrame(model, type);
        }

        public IMediaFrameVolSliceProjection CreatePlanarFrame(IVolumeModel model, MFTypePlanar type)
        {
            return (IMediaFrameVolSliceProjection)CreateFrame(model, type);
        }

        public bool CanCreatePanoramaFrame(IVolumeContainer volumeContainer)
        {
            return CanCreateFrame(volumeContainer, MFTypes.Panorama);
        }

        public IEnumerable<MemCostToken> CalcMemCostCreatePanoramaFrame(IVolumeModel model)
        {
            return CalcMemCostCreateFrame(model, MFTypes.Panorama);
        }

        public IMediaFrameVolPanoramaModel CreatePanoramaFrame(IVolumeModel model)
        {
            return (IMediaFrameVolPanoramaModel)CreateFrame(model, MFTypes.Panorama);
        }

        public IMediaFrameModel Copy(IMediaFrameModel source)
        {
            // Copying is passed straight to the underlying factory, with no type resolution.
            return _fenterixFactory.Copy(source);
        }

        public void AddDefaultAnnotations(IMediaFrameModel frame)
        {
            _fenterixFactory.AddDefaultAnnotations(frame);
        }

        /// <summary>
        /// Changes a frame's type in place by resetting its slice, rather than creating a new
        /// frame.
        /// </summary>
        public bool TryChangeMediaFrameType(IMediaFrameModel model, MFType targetType)
        {
            var mfTypePlanarCeph = targetType as MFTypePlanarCeph;

            // Only a switch from one ceph planar type to another is handled; any other combination
            // returns false and leaves the frame unchanged.
            if (mfTypePlanarCeph != null && model.GetMFType() is MFTypePlanarCeph)
            {
                // The nullable starts as null, so a failed conversion can be detected by HasValue
                // below.
                VelnoLin.Tools.Extensions.Media.OrientedRectangle? rect = null;

                try
                {
                    // If the conversion throws FenterixInvalidArgumentException, rect stays null
                    // and the method returns false instead of passing the exception on.
                    rect = GetSliceOrientation(mfTypePlanarCeph);
                }
                catch (FenterixInvalidArgumentException)
                {
                }

                // The frame whose MFType is ceph is taken to implement
                // IMediaFrameVolSliceProjection; otherwise the cast below throws
                // InvalidCastException.
                if (rect.HasValue)
                {
                    ((IMediaFrameVolSliceProjection)model).Slice = rect.Value;

                    return true;
                }
            }

            return false;
        }

        private VelnoLin.Tools.Extensions.Media.OrientedRectangle GetSliceOrientation(MFTypePlanar type)
        {
            // Both CreateFrame and TryChangeMediaFrameType go through this method, so a given
            // planar type always yields the same slice rectangle.
            return type.ToOrientedRectangle();
        }
    }
}
