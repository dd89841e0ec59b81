using VelnoLin.Tools.CppCliLib.Ext.Dom.Events;
using VelnoLin.Tools.Visualization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    public interface IRenderDevice : INotifyPropertyChanged
    {
        /// <summary>
        /// Used to delegate stuff to the render thread.
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// The current time value (changed exactly once before every render pass)
        /// </summary>
        TimeSpan LogicalTime { get; }

        /// <summary>
        /// (The property will change after the UI dpi value is changed)
        /// Size of the canvas element, not the actually image, in which the scene is rendered. 
        /// </summary>
        Size CurrentCanvasDimension { get; }

        /// <summary>
        /// (Changed exactly once before every render pass)
        /// Size of the canvas element, not the actually image, in which the scene is rendered. 
        /// The switch from current to rendertime dimensions takes place immediately before
        /// rendering the scene and cannot cause exceptions.
        /// </summary>
        Size RendertimeCanvasDimension { get; }

        /// <summary>
        /// Frame buffer size in pixels.
        /// </summary>
        Dimension FramebufferDimension { get; }

        /// <summary>
        /// (The property will be changed after the ActualHeight and ActualWidth of the Canvas and the UI dpi are changed)
        /// The maximal frame buffer size to be rendered (in the preview mode)
        /// </summary>
        Size CurrentRenderSizeLimit { get; set; }

        /// <summary>
        /// Current values change whenever the canvas or dpi changes, while Rendertime values stay
        /// fixed for a whole render pass.
        /// </summary>
        RenderDeviceDimensions CurrentDimensions { get; }
        /// <summary>
        /// Use these inside a render pass so coordinate conversions match what is drawn, even if
        /// the canvas resizes meanwhile.
        /// </summary>
        RenderDeviceDimensions RendertimeDimensions { get; }
        
        CompiledCamera Camera { get; }
        RenderEngine Engine { get; }
        /// <summary>
        /// Every conversion takes an explicit dimensions snapshot, so callers pick current or
        /// render-time values on purpose.
        /// </summary>
        Point CanvasPixelToFramebuffer(Point canvasPixelCoord, RenderDeviceDimensions dims);
        Point3D CanvasPixelToWorld(Point canvasPixelCoord, RenderDeviceDimensions dims);
        /// <summary>
        /// The overload without depth needs no depth from the caller; with depth the caller picks
        /// how far along the view ray the point lies.
        /// </summary>
        Point3D CanvasPixelToWorld(Point canvasPixelCoord, RenderDeviceDimensions dims, double depth);
        Point FramebufferToCanvasPixel(Point framebufferCoord, RenderDeviceDimensions dims);
        Point WorldToCanvasPixel(Point3D worldCoord, RenderDeviceDimensions dims);
        /// <summary>
        /// The depth returned here can be given back to CanvasPixelToWorld to map a point back to
        /// the same world position.
        /// </summary>
        Point WorldToCanvasPixel(Point3D worldCoord, RenderDeviceDimensions dims, out double depth);
        /// <summary>
        /// Returns the time the render took.
        /// </summary>
        TimeSpan Render();
        void ForceRenderDuringNextMeasure();
        void Shutdown();
    }

    public enum SelectionMode
    {
        Single,
        Multiple
    }

    /// <summary>
    /// A value type, so each copy is a separate snapshot and later device changes do not alter a
    /// copy already taken.
    /// </summary>
    public struct RenderDeviceDimensions
    {
        public Size CanvasDimension;
        public Dimension FramebufferDimension;
        public double CanvasResolution;
        public Vector Panning;
        public double ZoomFactor;
    }
}
