/*
 * Applies brightness, contrast, gamma and optional inversion to values between 0 and 1. The
 * constructor limits the settings and turns them once into a gradient, an offset and a gamma
 * exponent. ApplyToNormalizedValue then raises each input to that exponent, scales and shifts it,
 * keeps the result in [0, 1], and inverts it last if asked.
 */
namespace VelnoLin.Tools.Extensions.Color
{
    using System;

    /// <summary>
    /// Executes a brightness, contrast, gamma and inversion transformation on values normalized between 0 and 1.
    /// </summary>
    public sealed class BCGIExecutor
    {
        private readonly double _visOffset;
        private readonly double _visGradient;
        private readonly double _visGammaExponent;

        public BCGIExecutor(double brightness, double contrast, double gamma, bool applyInversion)
        {
            Brightness = brightness.Clamp(-1, 1);
            Contrast = contrast.Clamp(-1, 1);
            Gamma = gamma.Clamp(0, double.PositiveInfinity);
            ApplyInversion = applyInversion;

            // Runs after the properties are set, so it works from the limited values rather than
            // the raw arguments.
            TranslateBrightnessContrastGammaToVisualization(Brightness, Contrast, Gamma, out _visGradient, out _visOffset, out _visGammaExponent);
        }

        public double Brightness { get; }

        public double Contrast { get; }

        public double Gamma { get; }

        public bool ApplyInversion { get; }

        public double VisOffset => _visOffset;

        public double VisGradient => _visGradient;

        public double VisGammaExponent => _visGammaExponent;

        public double ApplyToNormalizedValue(double normalizedValue)
        {
            double value = VisOffset + ((Math.Pow(normalizedValue, VisGammaExponent).Clamp(0, 1)) * VisGradient);
            if (ApplyInversion)
            {
                return (1d - value.Clamp(0, 1)).Clamp(0, 1);
            }

            return value.Clamp(0, 1);
        }

        private static void TranslateBrightnessContrastGammaToVisualization(double normBrightness,
            double normContrast, double fenterixGamma,
            out double visGradient, out double visOffset, out double visGamma)
        {
            // Both branches keep 0.5 fixed. Contrast 0.5 with brightness 0 gives gradient 2 and
            // offset -0.5, so 0.5 maps to 0.5. Contrast -0.5 gives gradient 0.5 and offset 0.25,
            // which also maps 0.5 to 0.5.
            if (normContrast < 0)
            {
                visGradient = (1d + normContrast);
                visOffset = (normBrightness - (0.5 * normContrast));
            }
            else
            {
                // At contrast 1 the division gives infinity, which Clamp bounds by
                // ushort.MaxValue.
                visGradient = (1d / (1d - normContrast)).Clamp(0, ushort.MaxValue);
                visOffset = (visGradient * (normBrightness - (0.5 * normContrast)));
            }

            visGamma = (1d / fenterixGamma);
        }
    }
}
