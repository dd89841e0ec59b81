using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// This is a model that is representing a visual element that contains a media
    /// frame ready to be displayed.
    /// </summary>
    public interface IMediaWorkspaceElementModel : INotifyPropertyChanged
    {
        /// <summary>
        /// X and Y place this frame within its workspace layout.
        /// </summary>
        IMediaFrameModel Frame { get; }
        double X { get; }
        double Y { get; }
    }
}
