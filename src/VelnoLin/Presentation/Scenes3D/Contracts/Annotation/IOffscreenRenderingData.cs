/*
 * Offers read-only canvas resolution, pan offset and zoom for offscreen rendering.
 */
using System.Windows;

namespace VelnoLin.Presentation.Scenes3D.Contracts.Annotation {

    public interface IOffscreenRenderingData {

        double CanvasResolution { get; }

        Vector Panning { get; }

        double Zoom { get; }
    }
}
