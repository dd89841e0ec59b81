using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.ActionQuery;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    // service for (un)delete media as workflow
    public interface IMediaEraserWorkflow
    {
        /// <summary>
        /// Each returned objection is a reason deletion is blocked; none returned means the media
        /// may be deleted.
        /// </summary>
        IEnumerable<QueryObjection> CanDeleteMedia(IMediaBaseModel mediaBaseModel);

        /// <summary>
        /// Restore reverses a deletion; check its objections before calling RestoreMedia.
        /// </summary>
        IEnumerable<QueryObjection> CanRestoreMedia(IMediaBaseModel mediaBaseModel);

        // suppressUserMessage is used to turn off any explicit application logic i.e. pop up messages
        void DeleteMedia(IMediaBaseModel mediaBaseModel, bool suppressUserMessage = false);

        /// <summary>
        /// Has no flag to suppress messages, unlike DeleteMedia.
        /// </summary>
        void RestoreMedia(IMediaBaseModel mediaBaseModel);
    }
}
