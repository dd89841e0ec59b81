using System;
using System.ComponentModel;

namespace Evvovik.Presentation.VolumeAdjustment.Contracts
{
    /// <summary>
    /// Contract of the view model PanoramaCurveEditorViewModel, as the modules and views use it.
    /// </summary>
    public interface IPanoramaCurveEditorViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Rotation of the panorama curve in degrees.
        /// </summary>
        double Rotation { get; set; }
    }
}
