using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Internal.Framework;
using Evvovik.Api.Planning.V3.Runtime.QueryService;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Asks a workspace configuration what adding media costs and hands the answer on as a memory
    /// cost token: the permanent cost stays, the load peak is only needed while loading. A
    /// configuration without a cost callback costs nothing.
    /// </summary>
    internal class MemCostCalculator
    {
        private readonly IQueryService _queryService;

        public MemCostCalculator(IQueryService queryService)
        {
            _queryService = queryService;
        }

        public IEnumerable<MemCostToken> CalcMemCost(WorkspaceConfiguration workspaceConfiguration, IReadOnlyCollection<IMediaSummaryContainer> media)
        {
            if (workspaceConfiguration.CalcMemCost == null)
            {
                return Enumerable.Empty<MemCostToken>();
            }

            var memCostInfo = workspaceConfiguration.CalcMemCost(_queryService, media.ToMediaInfo());
            return new[] { new MemCostToken(memCostInfo.PermanentCostInByte, memCostInfo.LoadPeakCostInByte) };
        }
    }
}
