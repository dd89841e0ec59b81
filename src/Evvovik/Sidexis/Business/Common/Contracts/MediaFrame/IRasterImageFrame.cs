using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Memory;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// Implemented by objects that can be stored and found again by a string key.
    /// </summary>
    public interface IPersistableByString
    {
        /// <summary>
        /// Key used for persistence; it should stay stable across sessions.
        /// </summary>
        string PersistenceID { get; }
    }

    // the sidexis specific media frame factory is a service and must be available as singleton within the media frame factory instances i.e. one instance of this obj. this service must be registered in the root container
    // it abstracts the creation of all media frame types implemented by media frame models
    public interface ISidexisMediaFrameFactory
    {
        #region to be used by mediaframe registry

        //#### TWO DIMENSIONAL FRAMES ####
        bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer);
        /// <summary>
        /// Reports the memory cost before CreateFrame, so callers can check resources before
        /// allocating the frame.
        /// </summary>
        IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model);
        /// <summary>
        /// Creates the default frame type for the model; it should be guarded by CanCreateFrame.
        /// </summary>
        IMediaFrameModel CreateFrame(IMediaBaseModel model);

        /// <summary>
        /// Same as the default check, but for an explicitly requested frame type.
        /// </summary>
        bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer, MFType type);
        bool CanCreateFrame(IMediaBaseModel model, MFType type);

        /// <summary>
        /// Cost estimate for the typed overload; keep it matched with CreateFrame for the same
        /// type.
        /// </summary>
        IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model, MFType type);
        /// <summary>
        /// Creates a frame of the given type; call it only after CanCreateFrame for that type
        /// returned true.
        /// </summary>
        IMediaFrameModel CreateFrame(IMediaBaseModel model, MFType type);

        /// <summary>
        /// Raster image variant of the cost and create pair.
        /// </summary>
        IEnumerable<MemCostToken> CalcMemCostCreateRasterImageFrame(IRasterImageModel model);
        IMediaFrameRasterImageModel CreateRasterImageFrame(IRasterImageModel model);


        //#### THREE DIMENSIONAL FRAMES 
        //PERSPECTIVE
        bool CanCreatePerspective3DFrame(IVolumeContainer volumeContainer);
        /// <summary>
        /// The volume checks take a container, while cost and creation take the loaded volume
        /// model.
        /// </summary>
        IEnumerable<MemCostToken> CalcMemCostCreatePerspective3DFrame(IVolumeModel model);
        IMediaFrameVol3DModel CreatePerspective3DFrame(IVolumeModel model);

        //PLANAR
        bool CanCreatePlanarFrame(IVolumeContainer volumeContainer, MFTypePlanar type);
        /// <summary>
        /// The planar type chooses the slice or projection view; pass the same type to the check,
        /// the cost and the create calls.
        /// </summary>
        IEnumerable<MemCostToken> CalcMemCostCreatePlanarFrame(IVolumeModel model, MFTypePlanar type);
        IMediaFrameVolSliceProjection CreatePlanarFrame(IVolumeModel model, MFTypePlanar type);

        //PANORAMA
        bool CanCreatePanoramaFrame(IVolumeContainer volumeContainer);
        /// <summary>
        /// Panorama frames are built from a volume model, like the other three dimensional frames.
        /// </summary>
        IEnumerable<MemCostToken> CalcMemCostCreatePanoramaFrame(IVolumeModel model);
        IMediaFrameVolPanoramaModel CreatePanoramaFrame(IVolumeModel model);

        // Replace this frame/screen by another frame/screen type.
        bool TryChangeMediaFrameType(IMediaFrameModel model, MFType targetType);
        /// <summary>
        /// Returns a new frame built from the source frame.
        /// </summary>
        IMediaFrameModel Copy(IMediaFrameModel source);

        /// <summary>
        /// Adds the standard annotations to a frame that has already been created.
        /// </summary>
        void AddDefaultAnnotations(IMediaFrameModel frame);

        #endregion
    }
}
