using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// Contract of the view model LightDeskMediaFrameViewModel, as the modules and views use it.
    /// </summary>
    public interface ILightDeskMediaFrameViewModel : ILightDeskElementViewModel
    {
        IMediaFrameViewModel InnerViewModel { get; set; }

        string DisabledToolTip { get; set; }

        bool IsCloseable { get; set; }

        bool IsMaximized { get; set; }

        bool IsParentInMaximizedMode { get; set; }
    }
}
