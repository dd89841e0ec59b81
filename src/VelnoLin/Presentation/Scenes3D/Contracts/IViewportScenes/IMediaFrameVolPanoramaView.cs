/*
 * Sets a panorama view's focus from a point in canvas coordinates.
 */
using System.Windows;

namespace VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes
{
    public interface IMediaFrameVolPanoramaView 
    {
        void SetFocusPointInCanvas(Point focusPointInCanvas);
    }
}
