using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.MediaDisplay.Contracts.Widgets
{
    /// <summary>
    /// The widget that changes the current frame of a workspace into a frame of another type; its command opens
    /// the list of the types that the frame can become.
    /// </summary>
    public interface IChangeMediaFrameTypeWidgetModel : ICommandWidgetModel<IMediaWorkspaceModel>, INotifyPropertyChanged
    {
        bool ShowSelectableFrameTypes { get; set; }

        MFType CurrentMediaFrameChangeType { get; }

        bool CanChangeView(MFType mediaFrameChangeType);

        void ChangeMediaView(MFType mediaFrameChangeType);
    }
}
