 using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.Query.Queryable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using IQueryableExtensions = VelnoLin.Tools.Extensions.IQueryableExtensions;

namespace VelnoLin.Data.PatientManagement
{
    /// <summary>
    /// A compact data service for working with patient data.
    /// </summary>
    public sealed class PatientCompactDataService : IPatientCompactDataService
    {
        private readonly IDbQueryProvider _dbQueryProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientCompactDataService"/> class.
        /// </summary>
        /// <param name="dbQueryProvider">The query provider. <see cref="IDbQueryProvider"/></param>
        public PatientCompactDataService(IDbQueryProvider dbQueryProvider)
        {
            Assertion.NotNull(dbQueryProvider, nameof(dbQueryProvider));
            this._dbQueryProvider = dbQueryProvider;
        }

        /// <summary>
        /// The index of the patient with the specified <paramref name="patientGuid"/>. If the patient could not be found, then -1 is returned.
        /// </summary>
        /// <param name="patientGuid">The database key of the patient to find the index for.</param>
        /// <param name="query">The query that contains filters to apply and ordering to apply.</param>
        /// <param name="cancellationToken">A cancellation token for cancelling asynchronous database operations.</param>
        /// <returns>Int representing the index of the patient, else -1 if not found.</returns>
        public async Task<int> GetIndexOfPatientAsync(Guid patientGuid, IQueryList query, CancellationToken cancellationToken = default)
        {
            // The ordering from the query is used when it yields an IOrderedQueryable; otherwise
            // the list falls back to ordering by Key, so row numbers are still taken over a
            // defined order. Row numbers are computed over the whole filtered list before the Guid
            // filter is applied, so they reflect the position in that list rather than among
            // matches.
            var indexData = await _dbQueryProvider.QueryRowNumberAsync<PatientCompactDto>(windowQuery: window => window.Where(query).OrderBy(query) as IOrderedQueryable<PatientCompactDto> ?? window.Where(query).OrderBy(p => p.Key), windowFilter: dto => dto.Guid == patientGuid, false, cancellationToken).ConfigureAwait(false);
            // A missing patient yields no row, which maps to 0 here, so that the subtraction below
            // gives -1. SingleOrDefault throws if more than one row carries the Guid.
            var rowNum = indexData.SingleOrDefault()?.RowNumber ?? 0;
            // Row numbers start at 1 and the index starts at 0; for example, row 5 becomes index
            // 4.
            return (int)rowNum - 1;
        }

        /// <summary>
        /// The count of all matched patients using a specified filter.
        /// </summary>
        /// <param name="query">The query containing filtering and order by instructions.</param>
        /// <param name="cancellationToken">A cancellation token for cancelling asynchronous database operations.</param>
        /// <returns>Int representing all matched patients.</returns>
        async public Task<int> GetPatientCountAsync(IQueryList query, CancellationToken cancellationToken = default)
        {
            // The count applies the filter only; ordering has no effect on the number of rows, so
            // it is left out.
            return await _dbQueryProvider.QueryAsync<PatientCompactDto, int>(queryable => queryable.Where(query).CountAsync(cancellationToken), false).ConfigureAwait(false);
        }

        /// <summary>
        /// Retrieves a list of patients starting from the provided index.
        /// </summary>
        /// <param name="fromIndex">The starting index.</param>
        /// <param name="pageSize">The number of patients to retrieve.</param>
        /// <param name="query">The query containing filtering and order by instructions.</param>
        /// <param name="cancellationToken">A cancellation token for cancelling asynchronous database operations.</param>
        /// <returns>PatientDto.</returns>
        async public Task<IEnumerable<PatientCompactDto>> GetPatientsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken = default)
        {
            // Skip and Take are given these values directly, so negatives are rejected before any
            // query is built. A pageSize of 0 is allowed and returns an empty list.
            Assertion.IsTrue(fromIndex >= 0, "The fromIndex must not be negative.");
            Assertion.IsTrue(pageSize >= 0, "The pageSize must not be negative.");

            return await this._dbQueryProvider.QueryAsync<PatientCompactDto, List<PatientCompactDto>>(queryable => queryable.Where(query).OrderBy(query).Skip(fromIndex).Take(pageSize).ToListAsync(cancellationToken), false).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the patient guids paging from the fromIndex amount for the pagesize.
        /// </summary>
        /// <param name="fromIndex">The starting index of where the guids are paged from.</param>
        /// <param name="pageSize">The number of guids that should be paged.</param>
        /// <param name="query">The query that contains filters to apply and ordering to apply.</param>
        /// <param name="cancellationToken">A cancellation token for cancelling asynchronous database operations.</param>
        /// <returns>IEnumerable of GUIDs.</returns>
        async public Task<IEnumerable<Guid>> GetPatientGuidsAsync(int fromIndex, int pageSize, IQueryList query, CancellationToken cancellationToken = default)
        {
            Assertion.IsTrue(fromIndex >= 0, "The fromIndex must not be negative.");
            Assertion.IsTrue(pageSize >= 0, "The pageSize must not be negative.");

            // The projection to Guid comes after ordering so that the page matches the one
            // GetPatientsAsync would return for the same arguments.
            return await this._dbQueryProvider.QueryAsync<PatientCompactDto, List<Guid>>(queryable => queryable.Where(query).OrderBy(query).Select(patient => patient.Guid).Skip(fromIndex).Take(pageSize).ToListAsync(cancellationToken), false).ConfigureAwait(false);
        }

        /// <summary>
        /// Retrieves a patient that is indexed at the specified offset.
        /// </summary>
        /// <param name="index">The offset by which the patient should be retrieved.</param>
        /// <param name="query">The query containing a where filter and order by filter.</param>
        /// <param name="cancellationToken">A cancellation token for cancelling asynchronous database operations.</param>
        /// <returns>PatientDto, otherwise <see langword="null"/> if the index is negative or no patient exists at it.</returns>
        async public Task<PatientCompactDto> TryGetPatientAtIndexAsync(int index, IQueryList query, CancellationToken cancellationToken = default)
        {
            // A negative index is answered with null without querying, whereas the paging methods
            // assert on negative input.
            if (index < 0)
            {
                return null;
            }

            // alternatively, we could use window function row_index(), but here is nice so far to see the demo of LINQ -> SQL translation.
            return await this._dbQueryProvider.QueryAsync<PatientCompactDto>(queryable => queryable.Where(query).OrderBy(query).Skip(index).Take(1).SingleOrDefaultAsync(cancellationToken), false).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the required data to construct a slider. The data returned contains the letter groups [A, B, C ... or 1, 2, 3... ] and how many items are in that group.
        /// </summary>
        /// <param name="query">The query containing ordering and filtering information.</param>
        /// <param name="letterGroupColumn">The column for which you would like the data points from.</param>
        /// <param name="orderByDescending">Boolean indicating whether the slider data should be ordered by descending order.</param>
        /// <param name="cancellationToken">A cancellation token for cancelling asynchronous database operations.</param>
        /// <returns>PatientSliderData.</returns>
        async public Task<IEnumerable<PatientSliderData>> GetSliderDataAsync(IQueryList query, string letterGroupColumn, bool orderByDescending, CancellationToken cancellationToken = default)
        {
            // The member type of the column decides which grouping is used. Only DateTime,
            // DateTime? and string are handled; any other type reaches the NotSupportedException
            // at the end.
            Type columnType = IQueryableExtensions.GetMemberTypeByName<PatientCompactDto>(letterGroupColumn);

            if (columnType == typeof(DateTime))
            {
                return await this._dbQueryProvider.QueryAsync<PatientCompactDto, List<PatientSliderData>>(queryable =>
                {
                    var letterGrp = queryable
                                        .Where(query)
                                        .GroupByDateTimeYearMember(letterGroupColumn)
                                        .OrderBy(patGrp => patGrp.Key, orderByDescending);

                    return letterGrp.Select(patGrp =>
                        new PatientSliderData
                        {
                            GroupKey = patGrp.Key.ToString(),
                            GroupCount = patGrp.Count()
                        })
                        .ToListAsync(cancellationToken);
                }, false).ConfigureAwait(false);
            }
            else if (columnType == typeof(DateTime?))
            {
                return await this._dbQueryProvider.QueryAsync<PatientCompactDto, List<PatientSliderData>>(queryable =>
                {
                    var letterGrp = queryable
                                        .Where(query)
                                        .GroupByNullableDateTimeYearMember(letterGroupColumn)
                                        .OrderBy(patGrp => patGrp.Key, orderByDescending);

                    return letterGrp.Select(patGrp =>
                        new PatientSliderData
                        {
                            GroupKey = patGrp.Key.ToString(),
                            GroupCount = patGrp.Count()
                        })
                        .ToListAsync(cancellationToken);
                }, false).ConfigureAwait(false);
            }
            else if (columnType == typeof(string))
            {
                return await this._dbQueryProvider.QueryAsync<PatientCompactDto, List<PatientSliderData>>(queryable =>
                {
                    var letterGrp = queryable
                                        .Where(query)
                                        .GroupByStringMember(letterGroupColumn, val => val.Substring(0, 1))
                                        .OrderBy(grp => grp.Key, orderByDescending);

                    return letterGrp.Select(patGrp =>
                        new PatientSliderData
                        {
                            GroupKey = patGrp.Key ?? string.Empty,
                            GroupCount = patGrp.Count()
                        })
                        .ToListAsync(cancellationToken);
                }, false).ConfigureAwait(false);
            }

            throw new NotSupportedException($"Slider data is not supported for type '{columnType}'.");
        }

        /// <summary>
        /// Tries to get a specified patient data transfer object based off of the <paramref name="patientKey"/> provided. If the patient could not be found, <see langword="null"/> is returned.
        /// </summary>
        /// <param name="patientKey">The database key of the patient to retrieve.</param>
        /// <param name="cancellationToken">A cancellation token for cancelling asynchronous database operations.</param>
        /// <returns>The patient related data transfer object, otherwise <see langword="null"/> if the patient could not be found.</returns>
        async public Task<PatientCompactDto> TryGetPatientAsync(int patientKey, CancellationToken cancellationToken = default)
        {
            // SingleOrDefaultAsync returns null when no row matches and throws when more than one
            // row shares the key.
            return await this._dbQueryProvider.QueryAsync<PatientCompactDto>(queryable => queryable.SingleOrDefaultAsync(patient => patient.Key == patientKey, cancellationToken), false).ConfigureAwait(false);
        }

        /// <summary>
        /// Tries to get a specified patient data transfer object based off of the <paramref name="patientGuid"/> provided. If the patient could not be found, <see langword="null"/> is returned.
        /// </summary>
        /// <param name="patientGuid">The GUID of the patient to retrieve.</param>
        /// <param name="cancellationToken">A cancellation token for cancelling asynchronous database operations.</param>
        /// <returns>The patient related data transfer object, otherwise <see langword="null"/> if the patient could not be found.</returns>
        async public Task<PatientCompactDto> TryGetPatientAsync(Guid patientGuid, CancellationToken cancellationToken = default)
        {
            // As with the key lookup, a missing Guid gives null and a duplicated Guid throws.
            return await this._dbQueryProvider.QueryAsync<PatientCompactDto>(queryable => queryable.SingleOrDefaultAsync(patient => patient.Guid == patientGuid, cancellationToken), false).ConfigureAwait(false);
        }
    }
}
