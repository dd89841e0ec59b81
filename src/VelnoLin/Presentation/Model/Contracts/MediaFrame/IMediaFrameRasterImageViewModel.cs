/*
 * Frame view model for raster images that joins the general frame contract with the rotation,
 * mirroring and annotation-argument contracts, and adds the image and its effective lookup table.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaAspectes;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    public interface IMediaFrameRasterImageViewModel : IMediaFrameViewModel, IRotatableViewAspect, IMirrorableViewAspect, IAnnotationAdapterFactoryCreator
    {
        IFenterixRasterImage RasterImage{get;}
        LUTWrapper EffectiveLUT { get; }
    }
}
