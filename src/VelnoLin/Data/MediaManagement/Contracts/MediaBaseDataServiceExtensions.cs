/*
 * Builds queries on top of IMediaBaseDataService and hands them to its search members, in async
 * and synchronous pairs that mirror each other step for step. Guid and key lookups OR together one
 * equality entry per input value, while child and tree lookups AND a single entry on Parent or
 * RootNode. Tree lookups first load the given medium and then search by its RootNode.
 * SearchMediaBase and SearchMediaBaseAsync accept the IQueryList interface, assert it is really a
 * QueryList and that paging values are not negative, then call the typed search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    public static class MediaBaseDataServiceExtensions
    {
        /// <summary>
        /// Each guid adds one Eq entry on Guid to the OR list, so a medium matching any input is
        /// returned; duplicate guids give duplicate entries, and an empty sequence gives an empty
        /// OR list whose meaning the search implementation decides. Page size and index are both
        /// passed as 0.
        /// </summary>
        public static async Task<IList<MediaBaseDto>> GetByGuidsAsync(this IMediaBaseDataService mediaBaseDataService, IEnumerable<Guid> mediaGuids, CancellationToken cancellationToken = default)
        {
            var orQuery = new OrQueryList();
            foreach(var guid in mediaGuids)
            {
                orQuery.AddQueryEntry("Guid", guid, QueryOperator.Eq);
            }
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context.
            return await mediaBaseDataService.SearchMediaBaseDtosAsync(orQuery, 0, 0, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Same shape as GetByGuidsAsync, matching on Key instead of Guid.
        /// </summary>
        public static async Task<IList<MediaBaseDto>> GetByKeysAsync(this IMediaBaseDataService mediaBaseDataService, IEnumerable<int> mediaKeys, CancellationToken cancellationToken = default)
        {
            var orQuery = new OrQueryList();
            foreach (var key in mediaKeys)
            {
                orQuery.AddQueryEntry("Key", key, QueryOperator.Eq);
            }
            return await mediaBaseDataService.SearchMediaBaseDtosAsync(orQuery, 0, 0, cancellationToken).ConfigureAwait(false);
        }

        public static async Task<IList<MediaBaseDto>> GetMediaBaseChildrenAsync(this IMediaBaseDataService mediaBaseDataService, Guid mediaGuid, CancellationToken cancellationToken)
        {
            var andQuery = new AndQueryList();
            andQuery.AddQueryEntry("Parent", mediaGuid);

            // Unlike the other lookups here, this goes through SearchMediaBaseAsync, which adds
            // the QueryList and paging checks before the typed search.
            return await mediaBaseDataService.SearchMediaBaseAsync(andQuery, 0, 0, cancellationToken).ConfigureAwait(false);
        }

        public static async Task<IReadOnlyCollection<MediaBaseDto>> GetTreeElementsForMediaAsync(this IMediaBaseDataService mediaBaseDataService, Guid mediaGuid, CancellationToken cancellationToken)
        {
            var mediaBaseDto = await mediaBaseDataService.GetByGuidAsync(mediaGuid, cancellationToken).ConfigureAwait(false);

            // When the lookup returns null the result is an empty list, not null; otherwise the
            // medium's RootNode, not its own guid, selects the tree, so a child whose RootNode is
            // R yields what the search returns for RootNode R.
            return mediaBaseDto == null 
                ? new List<MediaBaseDto>()
                : await mediaBaseDataService.GetTreeElementsForRootAsync(mediaBaseDto.RootNode, cancellationToken).ConfigureAwait(false);
        }

        public static async Task<IReadOnlyCollection<MediaBaseDto>> GetTreeElementsForRootAsync(this IMediaBaseDataService mediaBaseDataService, Guid rootGuid, CancellationToken cancellationToken = default)
        {
            var andQuery = new AndQueryList();
            andQuery.AddQueryEntry("RootNode", rootGuid);

            // ToList copies the result into a List because IList<T> does not implement
            // IReadOnlyCollection<T>, while List<T> does.
            return (await mediaBaseDataService.SearchMediaBaseDtosAsync(andQuery, 0, 0, cancellationToken).ConfigureAwait(false)).ToList();
        }

        public static async Task<IList<MediaBaseDto>> SearchMediaBaseAsync(this IMediaBaseDataService mediaBaseDataService, IQueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken = default)
        {
            Assertion.NotNull(queryList, nameof(queryList));
            // The as cast gives null for any other IQueryList implementation, which the next
            // assertion rejects; derived QueryList types pass.
            var queryListImplementation = queryList as QueryList;
            Assertion.IsTrue(queryListImplementation != null, "The queryList must be of type QueryList or a derived type of it.");

            // Zero passes both checks; only negative values fail.
            ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), "Invalid page index");
            ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof(pageSize), "Invalid page size");

            return await mediaBaseDataService.SearchMediaBaseDtosAsync(queryListImplementation, pageSize, pageIndex, cancellationToken).ConfigureAwait(false);
        }

        public static IList<MediaBaseDto> GetByGuids(this IMediaBaseDataService mediaBaseDataService, IEnumerable<Guid> mediaGuids)
        {
            var orQuery = new OrQueryList();
            foreach (var guid in mediaGuids)
            {
                orQuery.AddQueryEntry("Guid", guid, QueryOperator.Eq);
            }
            return mediaBaseDataService.SearchMediaBaseDtos(orQuery, 0, 0);
        }

        public static IList<MediaBaseDto> GetByKeys(this IMediaBaseDataService mediaBaseDataService, IEnumerable<int> mediaKeys)
        {
            var orQuery = new OrQueryList();
            foreach (var key in mediaKeys)
            {
                orQuery.AddQueryEntry("Key", key, QueryOperator.Eq);
            }
            return mediaBaseDataService.SearchMediaBaseDtos(orQuery, 0, 0);
        }

        /// <summary>
        /// The interface itself declares GetMediaBaseChildren(Guid), and C# binds an instance
        /// method before an extension method, so service.GetMediaBaseChildren(guid) calls the
        /// interface member and this body runs only when invoked as a static method.
        /// </summary>
        public static IList<MediaBaseDto> GetMediaBaseChildren(this IMediaBaseDataService mediaBaseDataService, Guid mediaGuid)
        {
            var andQuery = new AndQueryList();
            andQuery.AddQueryEntry("Parent", mediaGuid);

            return mediaBaseDataService.SearchMediaBase(andQuery, 0, 0);
        }

        /// <summary>
        /// The same binding rule applies: the interface's own GetTreeElementsForMedia(Guid) wins
        /// over this extension in method-call syntax.
        /// </summary>
        public static IReadOnlyCollection<MediaBaseDto> GetTreeElementsForMedia(this IMediaBaseDataService mediaBaseDataService, Guid mediaGuid)
        {
            var mediaBaseDto = mediaBaseDataService.GetByGuid(mediaGuid);

            return mediaBaseDto == null
                ? new List<MediaBaseDto>()
                : mediaBaseDataService.GetTreeElementsForRoot(mediaBaseDto.RootNode);
        }

        public static IReadOnlyCollection<MediaBaseDto> GetTreeElementsForRoot(this IMediaBaseDataService mediaBaseDataService, Guid rootGuid)
        {
            var andQuery = new AndQueryList();
            andQuery.AddQueryEntry("RootNode", rootGuid);

            return mediaBaseDataService.SearchMediaBaseDtos(andQuery, 0, 0).ToList();
        }

        public static IList<MediaBaseDto> SearchMediaBase(this IMediaBaseDataService mediaBaseDataService, IQueryList queryList, int pageSize, int pageIndex)
        {
            Assertion.NotNull(queryList, () => queryList);
            var queryListImplementation = queryList as QueryList;
            Assertion.IsTrue(queryListImplementation != null, "The queryList must be of type QueryList or a derived type of it.");

            ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), "Invalid page index");
            ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof(pageSize), "Invalid page size");

            return mediaBaseDataService.SearchMediaBaseDtos(queryListImplementation, pageSize, pageIndex);
        }
    }
}
