/*
 * Registers a function for each workspace logical type name. The function computes an integer
 * order hint from the media that is being placed.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    public interface IOrderHintBasedMediaWorkspaceSorterRegistrar
    {
        void RegisterWorkspaceType(string logicalTypeName, Func<IEnumerable<IMediaSummaryContainer>, int> orderHintProvider);
    }
}
