/*
 * Finds which of the given order ids occur as OrderId on MediaBaseDto records, querying through
 * the injected query provider one chunk of ids at a time and collecting every match into one list.
 */
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Data.OrderManagement;

public class OrderHelperDataService : IOrderHelperDataService
{
    private readonly IDbQueryProvider _dbQueryProvider;

    public OrderHelperDataService(IDbQueryProvider dbQueryProvider)
    {
        _dbQueryProvider = dbQueryProvider;
    }

    public List<int?> GetContainedBrokenOrderIds(IList<int> orderIdsToCheck)
    {
        // The ids are copied to a list and split with a cap of 2000 entries per chunk, and each
        // chunk runs as its own query.
        var chunkedOrderIdLists = orderIdsToCheck.ToList().ChunkBy(maxNumOfChunkEntries: 2000);
        var result = new List<int?>();
        foreach (var chunkedOrderIdList in chunkedOrderIdLists)
        {
            new AndQueryList().AddQueryEntry(nameof(MediaBaseDto.OrderId), chunkedOrderIdList, QueryOperator.In);
            // Each matching media record adds its OrderId, with no de-duplication, so an order
            // with several media records appears that many times.
            result.AddRange(_dbQueryProvider.Query<MediaBaseDto, List<int?>>(queryable => queryable.Where(media => chunkedOrderIdList.Contains(media.OrderId!.Value)).Select(media => media.OrderId).ToList()));
        }
        
        return result;
    }
}
