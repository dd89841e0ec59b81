/*
 * Handles media relocation in standalone mode, where no media is moved: the given collection is
 * returned unchanged, and the call throws if any item is outsourced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

namespace Evvovik.Business.MediaRelocation.Standalone
{
    public class MediaRelocationStandaloneWorkflow : IMediaRelocationWorkflow
    {
        #region IMediaRelocationWorkflow Members

        public IReadOnlyCollection<IMediaSummaryContainer> TryMakeMediaAccessible(IReadOnlyCollection<IMediaSummaryContainer> media)
        {
            // One outsourced item rejects the whole batch, while an empty collection passes and is
            // returned.
            if (media.Any(it => it.Info.IsOutsourced))
                throw new Exception("Outsourced media cannot be accessed in standalone mode.");

            return media;
        }

        #endregion
    }
}
