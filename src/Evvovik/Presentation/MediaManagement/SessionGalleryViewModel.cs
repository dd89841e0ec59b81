using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.MediaSession;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// The session gallery's view model: the model's sessions of the current patient; restoring one (the command's
    /// parameter) runs the client's restore workflow. The container is the one that the gallery's drag (DragDropHelper) finds
    /// the work area's region through.
    /// </summary>
    public sealed class SessionGalleryViewModel : ViewModelBase<ISessionGalleryModel>, ISessionGalleryViewModel
    {
        public SessionGalleryViewModel(RestoreSessionClientWorkflow restoreSessionClientWorkflow, IFenterixContainer container)
        {
            Container = container;
            RestoreSessionCommand = new FenterixUICommand(session => restoreSessionClientWorkflow.RestoreLastSession((MediaSessionSummary)session),
                                                          session => session is MediaSessionSummary);
        }

        public IFenterixUICommand RestoreSessionCommand { get; }

        public IFenterixContainer Container { get; }
    }
}
