using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.DeviceManagement
{
    /// <summary>
    /// The unpaged search and the deleted-records filter that the device service and its slim repository use.
    /// </summary>
    internal static class DataRepositoryExtensions
    {
        /// <summary>
        /// All records matching the query (a page size of 0 takes no paging).
        /// </summary>
        internal static IList<TDto> Search<TDto>(this IDataRepository dataRepository, IQueryList query) where TDto : DtoBase
            => dataRepository.Search<TDto>(query, 0, 0);

        /// <summary>
        /// Unless deleted records are asked for, only those not deleted match.
        /// </summary>
        internal static IQueryList AddIncludeDeletedFilterCriteria(this IQueryList query, bool includeDeleted)
            => includeDeleted ? query : query.AddQueryEntry("IsDeleted", false);
    }
}
