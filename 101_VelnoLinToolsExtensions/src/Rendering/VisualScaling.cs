using System;
using System.Windows;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// The factor by which the visual elements drawn over an image (texts, annotations, markers) are
    /// scaled when the image is rendered at a size or resolution other than on screen.
    /// </summary>
    public sealed class VisualScaling
    {
        private readonly Func<Size, double, double> _factor;

        private VisualScaling(Func<Size, double, double> factor)
        {
            _factor = factor;
        }

        /// <summary>
        /// The visual elements keep their size: the factor is 1.
        /// </summary>
        public static VisualScaling Default { get; } = new VisualScaling((renderSize, renderResolution) => 1.0);

        /// <summary>
        /// The factor that <paramref name="factor"/> gives for the size rendered.
        /// </summary>
        public static VisualScaling Create(Func<Size, double> factor)
        {
            return new VisualScaling((renderSize, renderResolution) => factor(renderSize));
        }

        /// <summary>
        /// The factor that <paramref name="factor"/> gives for the size and resolution rendered.
        /// </summary>
        public static VisualScaling Create(Func<Size, double, double> factor)
        {
            return new VisualScaling(factor);
        }

        /// <summary>
        /// The factor for an image rendered at <paramref name="renderSize"/> with <paramref name="renderResolution"/>.
        /// </summary>
        public double Evaluate(Size renderSize, double renderResolution)
        {
            return _factor(renderSize, renderResolution);
        }
    }
}
