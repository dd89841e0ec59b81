using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the view model InspectableMediaFrameVolPanoramaViewModel, as the modules and views use it.
    /// </summary>
    public interface IInspectableMediaFrameVolPanoramaViewModel : IMediaFrameVolPanoramaViewModel
    {
        IPanoramaInspectorViewModel PanoramaInspector { get; set; }

        /// <summary>Whether the panorama inspector is shown.</summary>
        bool IsInspectorVisible { get; set; }

        /// <summary>Shows or hides the panorama inspector.</summary>
        VelnoLin.Presentation.Common.Contracts.IFenterixUICommand ToggleInspectionWindowCommand { get; }
    }
}
