using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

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

        IMediaFrameViewModel PanoramaFrame { get; }

        IMediaFrameViewModel AxialFrame { get; }

        /// <summary>
        /// The names of the curve presets to choose from.
        /// </summary>
        IEnumerable<string> PanoramaCurveNames { get; }

        /// <summary>
        /// The preset that the current curve matches (null for none); setting one loads its curve.
        /// </summary>
        string PanoramaCurve { get; set; }
    }
}
