/*
 * Info widget whose context is a media frame model; it also exposes a media root model and raises
 * property change notifications.
 */
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Shell.Widgets.Contracts.MediaInfoWidgets
{
    public interface IMediaFrameInfoWidget : IWidgetModel<IMediaFrameModel>, INotifyPropertyChanged
    {
        IMediaBaseModel MediaRoot { get; }
    }
}
