/*
 * The base shared by workspace prototypes and live workspaces. It gives a logical type and
 * category name, a check on whether frames can be added, and the memory cost tokens for adding
 * media.
 */
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public interface IMediaWorkspaceBase : INotifyPropertyChanged, IMixinHost, IDataTargetBase<IMediaSummaryContainer>
    {
        string LogicalTypeName { get; }
        string LogicalCategoryName { get; }


        bool CanAdd(AddFramesContext addFramesContext);
        IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media);
    }
}
