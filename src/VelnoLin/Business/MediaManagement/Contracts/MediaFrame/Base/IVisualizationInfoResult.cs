using System.Windows;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Result of TryGetVisualizationInfo. Size and Resolution are in mm.
    /// </summary>
    public interface IVisualizationInfoResult
    {
        /// <summary>
        /// Size in mm.
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Region of interest of the visualization.
        /// </summary>
        Rect Roi { get; }

        /// <summary>
        /// Resolution in mm.
        /// </summary>
        double Resolution { get; }

        /// <summary>
        /// Radius of the visualization, matching IMediaFrameModel.Radius.
        /// </summary>
        double Radius { get; }
    }
}
