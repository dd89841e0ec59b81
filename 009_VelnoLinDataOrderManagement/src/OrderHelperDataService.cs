using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts.Dto.Request;
using VelnoLin.Data.OrderManagement.Contracts.Dto.Response;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Expressions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Services;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Comparer;
using VelnoLin.Tools.Extensions.Clone;
using VelnoLin.Tools.Extensions.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.OrderManagement.Contracts.Dto;
using VelnoLin.Tools.Converters;
using VelnoLin.Data.OrderManagement.Contracts.Dto.V2.Batch;

namespace VelnoLin.Data.OrderManagement;

public class OrderHelperDataService : IOrderHelperDataService
{
    private readonly IDbQueryProvider _dbQueryProvider;

    /// <summary>
    /// Returns the ids from orderIdsToCheck that have media records. Empty input gives no batches
    /// and an empty list.
    /// </summary>
    public List<int?> GetContainedBrokenOrderIds(IList<int> orderIdsToCheck)
    {
        // Batches of 2000 keep each IN list within the database's parameter limit.
        var chunkedOrderIdLists = orderIdsToCheck.ToList().ChunkBy(maxNumOfChunkEntries: 2000);
        var result = new List<int?>();
        foreach (var chunkedOrderIdList in chunkedOrderIdLists)
        {
            new AndQueryList().AddQueryEntry(nameof(MediaBaseDto.OrderId), chunkedOrderIdList, QueryOperator.IsContainedIn);
            // One entry is added per matching media row, so an order with several media appears
            // several times in the result.
            result.AddRange(_dbQueryProvider.Query<MediaBaseDto, List<int?>>(queryable => queryable.Where(media => chunkedOrderIdList.Contains(media.OrderId!.Value)).Select(media => media.OrderId).ToList()));
        }
        
        return result;
    }
}
