using System;

namespace VelnoLin.Tools.Extensions.Color
{
  /// <summary>
  /// Represents brightness / contrast / Gamma value
  /// </summary>
  public class BrightnessContrastGamma
  {
    public BrightnessContrastGamma(double brightness, double contrast, double gamma)
    {
      _brightness = brightness.Clamp(-1.0, 1.0);
      _contrast = contrast.Clamp(-1.0, 1.0);
      // Gamma zero is allowed; the exponent then becomes 1/0 = +Infinity.
      _gamma = gamma.Clamp(0.0, double.PositiveInfinity);
      FenterixBCGToVisualization(_brightness, _contrast, _gamma, out _visGradient, out _visOffset, out _visGammaExponent);
    }

    /// <summary>
    /// Normalized brightness. -1.0: darkest, about 0.0: original image, 1.0: brightest
    /// </summary>
    public double Brightness { get { return _brightness; } }

    /// <summary>
    /// Normalized contrast. -1.0: all values are middle gray, about 0.0: original image, 1.0: only darkest or lightest values
    /// </summary>
    public double Contrast { get { return _contrast; } }

    /// <summary>
    /// Gamma == 0.0: input is all black, Gamma == 1.0: unchanged, Gamma == +Infinity: input is all white
    /// </summary>
    public double Gamma { get { return _gamma; } }

    /// <summary> 
    /// Offset converted so that it can be directly used for visualization. Not fenterixFormat. 
    /// </summary>
    public double VisOffset { get { return _visOffset; } }
    /// <summary> Gradient converted so that it can be directly used for visualization. Not fenterixFormat. 
    /// </summary>
    public double VisGradient { get { return _visGradient; } }
    /// <summary> GammaExponent converted so that it can be directly used for visualization. Not fenterixFormat. 
    /// </summary>
    public double VisGammaExponent { get { return _visGammaExponent; } }

    /// <summary>
    /// Applies BCG to normalized value and returns the new value
    /// </summary>
    public double ApplyToNormalizedValue(double normalizedValue)
    {
      // Example with brightness 0, contrast 0.5, gamma 1: gradient 2, offset -0.5, so input 0.25
      // maps to 0 and 0.75 to 1.
      return (Math.Pow(normalizedValue, VisGammaExponent).Clamp(0.0, 1.0) * VisGradient + VisOffset).Clamp(0.0, 1.0);

    }

    private static void FenterixBCGToVisualization(double normBrightness, double normContrast, double fenterixGamma, out double visGradient,
      out double visOffset, out double visGamma)
    {
      if (normContrast >= 0)
      {
        // Contrast 1 would divide by zero giving +Infinity; the clamp caps the gradient at 65535.
        visGradient = (1.0 / (1.0 - normContrast)).Clamp(0, ushort.MaxValue);
        // Offset is scaled by the gradient so the mid value 0.5 stays near 0.5 when brightness is
        // 0.
        visOffset = visGradient * (normBrightness - (0.5 * normContrast));
      }
      else
      {
        // Negative contrast flattens the curve: contrast -1 gives gradient 0 and offset 0.5, so
        // every value becomes middle gray.
        visGradient = 1.0 + normContrast;
        visOffset = normBrightness - (0.5 * normContrast);
      }
      // Gamma is applied as the exponent 1/gamma, so gamma 2 gives exponent 0.5 and brightens
      // midtones.
      visGamma = 1.0 / fenterixGamma;
    }

    private readonly double _brightness;
    private readonly double _contrast;
    private readonly double _gamma;
    private readonly double _visOffset;
    private readonly double _visGradient;
    private readonly double _visGammaExponent;
  }

}
