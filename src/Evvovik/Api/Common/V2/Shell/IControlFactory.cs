using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Shell
{
  /// <summary>
  /// Makes controls in the look of the application for a module's own views.
  /// </summary>
  public interface IControlFactory
  {
    /// <summary>
    /// A slider with a caption and icon; onValueChanged gets each new value. Null arguments keep
    /// the slider's defaults.
    /// </summary>
    UIElement CreatePoti(string text, Uri iconUri, Action<double> onValueChanged, bool? showPercentage = null, double? defaultValue = null, double? minimum = null, double? maximum = null, double? smallChange = null, double? largeChange = null, string tooltip = null);

    UIElement CreateIconButton(Uri iconUri, Action onClick);
  }
}
