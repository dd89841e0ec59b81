/*
 * Exposes media session summaries in an observable collection, with UpdateSessions as the method
 * for refreshing it.
 */
using System.Collections.ObjectModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace Evvovik.Business.MediaManagement.Contracts
{
    public interface ISessionGalleryModel
    {
        ObservableCollection<MediaSessionSummary> Sessions { get; }

        void UpdateSessions();
    }
}
