using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the view model Imaging3DLayoutViewModel, as the modules and views use it.
    /// </summary>
    public interface IImaging3DLayoutViewModel : INotifyPropertyChanged
    {
        event EventHandler MaximizeViewRequested;

        event EventHandler MaximizeViewResetRequested;

        IMediaFrameViewModel CurrentMediaFrame { get; set; }

        IEnumerable<IMediaFrameViewModel> MediaFrames { get; }

        void RequestMaximizeView();

        void RequestResetMaximizeView();

        void Uninitialize();
    }
}
