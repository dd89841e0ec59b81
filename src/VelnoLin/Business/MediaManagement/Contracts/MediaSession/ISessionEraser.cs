/*
 * Deletes a stored session by guid, with a separate query that lists objections to deleting it.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools.ActionQuery;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public interface ISessionEraser
    {
        IEnumerable<QueryObjection> CanDeleteSession(Guid sessionGuid);
        void DeleteSession(Guid sessionGuid);
    }
}
