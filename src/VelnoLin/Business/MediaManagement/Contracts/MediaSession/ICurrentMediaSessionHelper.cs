using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Raises PropertyChanged so bound views can refresh when the set of open media or frames
    /// changes.
    /// </summary>
    public interface ICurrentMediaSessionHelper : INotifyPropertyChanged
    {
        /// <summary>
        /// List of all open media base objects for the given patient
        /// </summary>
        IEnumerable<IMediaBaseModel> OpenMediaBaseModels { get; }

        /// <summary>
        /// List of all open media frame objects for the given patient shown on any medi workspace inside all sessions
        /// </summary>

        IEnumerable<IMediaFrameModel> OpenMediaFrames { get; }
    }
}
