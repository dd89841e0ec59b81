/*
 * Session gallery view model contract that reports property changes and exposes a command for
 * restoring a session.
 */
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.MediaManagement.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    public interface ISessionGalleryViewModel : IViewModel<ISessionGalleryModel>, INotifyPropertyChanged
    {
        IFenterixUICommand RestoreSessionCommand { get; }
    }
}
