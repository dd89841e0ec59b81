/*
 * Volume-projection frame view models at three levels. The base has an asynchronously loaded
 * volume adapter and a projection model. The slice level adds slice rectangles and a rotation. The
 * spline level adds no members of its own.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using System.Threading.Tasks;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    public interface IMediaFrameViewModelVolProjection : IMediaFrameViewModel, IAnnotationAdapterFactoryCreator
    {
        /// <summary>
        /// Awaiting this task yields the volume adapter, and more than one caller can await the
        /// same Task.
        /// </summary>
        Task<IVolumeModelAdapter> VolumeLoader { get; }
        IMediaFrameVolProjection Model { get; set; }
    }

    public interface IMediaFrameViewModelVolSliceProjection : IMediaFrameViewModelVolProjection, IMediaFrameViewModel
    {
        /// <summary>
        /// Hides the inherited Model with the slice type, so an implementing class must provide
        /// both and make at least one of them explicit.
        /// </summary>
        IMediaFrameVolSliceProjection Model { get; set; }
        Tools.Extensions.Media.OrientedRectangle Slice { get; set; }
        Tools.Extensions.Media.OrientedRectangle EffectiveSlice { get; set; }
        Tools.Extensions.Rotation Rotation { get; set; }
    }

    /// <summary>
    /// The view model of a projection along a spline through the volume, as the panorama.
    /// </summary>
    public interface IMediaFrameViewModelVolSplineProjection : IMediaFrameViewModelVolProjection
    {
    }
}
