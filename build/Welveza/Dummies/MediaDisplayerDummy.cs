/*
 * Implements the media displayer contract so that both AddMediaToWorkspace overloads accept their
 * lists and return without adding anything; the proposed workspace type, when given, is ignored as
 * well.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Presentation.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.Media;

namespace WELVEZA.Dummies
{
    class MediaDisplayerDummy : IMediaDisplayer
    {
        /// <inheritdoc/>
        public void AddMediaToWorkspace(
            IList<Tuple<IMediaBaseModel, Guid>> models,
            string proposedWorkspaceType = null)
        {
        }

        /// <inheritdoc/>
        public void AddMediaToWorkspace(IList<IConvertedDdToFenterixDto> convertedDdToFenterixDatas)
        {

        }
    }
}
