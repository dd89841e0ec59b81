/*
 * Common disposable contract for media frame views: a settable zoom, the view model behind them,
 * and a rendering-finished event.
 */
using System.Windows;

namespace VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes
{
    public interface IMediaFrameViewBase : System.IDisposable
    {
        event System.EventHandler FinishedRendering;

        double Zoom { get; set; }

        VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameViewModel ViewModel { get; }
        
    }
}
