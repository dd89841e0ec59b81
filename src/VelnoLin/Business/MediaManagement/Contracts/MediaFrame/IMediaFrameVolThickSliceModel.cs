using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// Slice frame that renders a slab of the given thickness instead of a single plane.
    /// </summary>
    public interface IMediaFrameVolThickSliceModel : IMediaFrameVolSliceProjection
    {
        /// <summary>
        /// Gets or sets the thickness.
        /// </summary>
        double Thickness { get; set; }

        /// <summary>
        /// Gets the thickness range.
        /// </summary>
        RangeWithDefault<double> ThicknessRange { get; }

        /// <summary>
        /// Stop rendering process.
        /// </summary>
        void CancelAsynchronousRendering();
    }
}
