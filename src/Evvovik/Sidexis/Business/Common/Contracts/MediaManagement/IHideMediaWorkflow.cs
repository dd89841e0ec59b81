using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.ActionQuery;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    // service for (un)hide media as workflow
    public interface IHideMediaWorkflow
    {
        /// <summary>
        /// Each returned objection gives a reason hiding is refused; none returned means the media
        /// may be hidden.
        /// </summary>
        IEnumerable<QueryObjection> CanHideMedia(IMediaBaseModel mediaBaseModel);

        /// <summary>
        /// Same objection pattern as CanHideMedia, applied to unhiding.
        /// </summary>
        IEnumerable<QueryObjection> CanUnHideMedia(IMediaBaseModel mediaBaseModel);

        // suppressUserMessage is used to turn off any explicit application logic i.e. pop up messages
        void HideMedia(IMediaBaseModel mediaBaseModel, bool suppressUserMessage = false);

        /// <summary>
        /// Has no flag to suppress messages, unlike HideMedia.
        /// </summary>
        void UnHideMedia(IMediaBaseModel mediaBaseModel);
    }
}
