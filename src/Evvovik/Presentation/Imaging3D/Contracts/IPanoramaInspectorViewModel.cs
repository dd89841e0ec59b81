using System.Windows;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the view model PanoramaInspectorViewModel, as the modules and views use it.
    /// </summary>
    public interface IPanoramaInspectorViewModel : IMediaFrameVolPanoramaViewModel
    {
        double BoundingThickness { get; set; }

        Visibility Visibility { get; set; }
    }
}
