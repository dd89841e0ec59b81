using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.ActionQuery;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Specifies a standard implementation of the <see cref="ISessionEraser"/> interface.
    /// </summary>
    /// <seealso cref="ISessionEraser" />
    internal class StandardSessionEraser : ISessionEraser
    {
        /// <inheritdoc />
        public IEnumerable<QueryObjection> CanDeleteSession(Guid sessionGuid)
        {
            // Every call throws, so callers cannot use this eraser to ask about or perform
            // deletion.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void DeleteSession(Guid sessionGuid)
        {
            // Deletion is not supported either and always throws.
            throw new NotSupportedException();
        }
    }
}
