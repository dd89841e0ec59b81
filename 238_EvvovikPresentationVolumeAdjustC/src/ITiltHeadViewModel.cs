using System;
using System.ComponentModel;

namespace Evvovik.Presentation.VolumeAdjustment.Contracts
{
    /// <summary>
    /// Contract of the view model TiltHeadViewModel, as the modules and views use it.
    /// </summary>
    public interface ITiltHeadViewModel : INotifyPropertyChanged, IDisposable
    {
        bool IsAdjustmentInProgress { get; set; }
    }
}
