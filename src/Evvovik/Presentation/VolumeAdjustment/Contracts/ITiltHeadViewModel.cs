using System;
using System.ComponentModel;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.VolumeAdjustment.Contracts
{
    /// <summary>
    /// Contract of the view model TiltHeadViewModel, as the modules and views use it.
    /// </summary>
    public interface ITiltHeadViewModel : INotifyPropertyChanged, IDisposable
    {
        bool IsAdjustmentInProgress { get; set; }

        IMediaFrameViewModel CephApFrame { get; }

        IMediaFrameViewModel CephLateralFrame { get; }

        /// <summary>
        /// Tilt of the head in the frontal view in degrees.
        /// </summary>
        double Angle { get; set; }
    }
}
