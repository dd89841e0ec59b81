using System;
using System.Windows;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// The factor by which the visual elements drawn over an image (annotations, texts, markers) are
    /// scaled when the image is rendered off screen. It is worked out only once the size of the
    /// rendered bitmap (and the resolution of the rendering) is known.
    /// </summary>
    public sealed class VisualScaling
    {
        /// <summary>
        /// Leaves the visual elements at their own size (factor 1).
        /// </summary>
        public static readonly VisualScaling Default = new VisualScaling((renderSize, renderResolution) => 1.0);

        private readonly Func<Size, double, double> _scaling;

        private VisualScaling(Func<Size, double, double> scaling)
        {
            _scaling = scaling;
        }

        /// <summary>
        /// A factor that depends on the size of the rendered bitmap only.
        /// </summary>
        public static VisualScaling Create(Func<Size, double> scaling)
        {
            return new VisualScaling((renderSize, renderResolution) => scaling(renderSize));
        }

        /// <summary>
        /// A factor that depends on the size of the rendered bitmap and on its resolution (mm per pixel).
        /// </summary>
        public static VisualScaling Create(Func<Size, double, double> scaling)
        {
            return new VisualScaling(scaling);
        }

        /// <summary>
        /// The factor for a bitmap of the given size, rendered at the given resolution.
        /// </summary>
        public double Evaluate(Size renderSize, double renderResolution)
        {
            return _scaling(renderSize, renderResolution);
        }
    }
}
