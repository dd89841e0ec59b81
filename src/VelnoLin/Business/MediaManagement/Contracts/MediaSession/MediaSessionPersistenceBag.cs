/*
 * Pairs a media session DTO with the persistence bags of its workspaces.
 */
using VelnoLin.Data.Dto;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public class MediaSessionPersistenceBag
    {
        public MediaSessionPersistenceBag(MediaSessionDto dto, IList<MediaWorkspacePersistenceBag> workspaces)
        {
            Dto = dto;
            // ToList copies the list, so later changes to the caller's list do not show here; a
            // null list throws.
            Workspaces = workspaces.ToList();
        }

        public MediaSessionDto Dto { get; private set; }

        public IReadOnlyCollection<MediaWorkspacePersistenceBag> Workspaces { get; private set; }
    }
}
