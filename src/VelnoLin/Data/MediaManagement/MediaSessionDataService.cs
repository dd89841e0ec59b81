using System;
using System.Linq;
using VelnoLin.Data.Dto;
using System.Collections.Generic;
using System.ServiceModel;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.MediaManagement
{
    /// <summary>
    /// Web service providing access to a repository of MediaSessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class MediaSessionDataService : DataServiceBase<MediaSessionDto>, IMediaSessionDataService
    {
        private readonly IDbQueryProvider _dbQueryProvider;
        #region ~Constructors

        /// <summary>
        /// Create a new entry into the DataService.
        /// </summary>
        /// <param name="dataRepository">The repository holding the sessions.</param>
        /// <param name="dbQueryProvider">The provider used to run queries against the sessions.</param>
        public MediaSessionDataService(IDataRepository dataRepository, IDbQueryProvider dbQueryProvider) : base(dataRepository)
        {
            // The provider is checked once here because every query method uses it. The service is
            // a single instance with multiple concurrency, so one field is shared by all calls at
            // once.
            Assertion.NotNull(dbQueryProvider, nameof(dbQueryProvider));
            _dbQueryProvider = dbQueryProvider;
        }

        #endregion

        #region ~Methods

        /// <summary>
        /// Gets all the <see cref="MediaSessionDto"/>s for the specified <paramref name="patient"/>.
        /// </summary>
        /// <param name="patient">The patient's guid to search with.</param>
        /// <param name="pageIndex">The page of results to return.</param>
        /// <param name="pageSize">The limit of results to return in a single page.</param>
        /// <param name="includeDeleted">Indicates if <see cref="MediaSessionDto"/>s flagged as deleted should be included.</param>
        /// <returns>An <see cref="IList{MediaSessionDto}"/> of <see cref="MediaSessionDto"/>s for patient. Returns an empty list if none were found.</returns>
        public IList<MediaSessionDto> GetAllByPatientGuid(Guid patient, int pageIndex, int pageSize, bool includeDeleted = false)
        {
            var qo = new AndQueryList();
            // "PatientGuid" is a property name given as a string, so renaming the DTO property
            // will not update it at compile time.
            qo.AddQueryEntry("PatientGuid", patient, QueryOperator.Eq);

            // Search takes pageSize before pageIndex, the reverse of this method's parameter
            // order, so keep that order if the call is changed.
            return Search(qo, pageSize, pageIndex, includeDeleted);
        }

        /// <summary>
        /// Returns the guids of the sessions associated with <paramref name="patientGuid"/> whose <see cref="MediaSessionDto.Title"/>
        /// is <see langword="null"/> or blank.
        /// </summary>
        /// <param name="patientGuid">The patient associated with the sessions.</param>
        /// <param name="exceptSessionGuid">The session to exclude from search.</param>
        /// <param name="includeDeleted">Indicates if <see cref="MediaSessionDto"/>s flagged as deleted should be included in
        /// the search. Default is false.</param>
        /// <returns>The <c>session guids</c> of the matching sessions, or an empty list if no match was found.</returns>
        public IList<Guid> GetAnonymousSessionGuidsForPatient(Guid patientGuid, Guid exceptSessionGuid, bool includeDeleted = false)
        {
            return _dbQueryProvider.Query<MediaSessionDto, IList<Guid>>(queryable =>
            {
                return queryable
                    .Where(session => 
                        session.PatientGuid == patientGuid &&
                        session.Guid != exceptSessionGuid && 
                        (session.Title == null || session.Title.Trim() == string.Empty) &&
                        (includeDeleted || !session.IsDeleted))
                    .Select(session => session.Guid)
                    .ToList();
            });
        }

        /// <summary>
        /// Gets the most recently listed <see cref="MediaSessionDto"/> associated with the
        /// specified <paramref name="patientGuid"/>.
        /// </summary>
        /// <param name="patientGuid">The patient to filter the search results with.</param>
        /// <param name="includeDeleted">Indicates if <see cref="MediaSessionDto"/>s flagged as deleted should be included in
        /// the search. Default is false.</param>
        /// <returns>A <see cref="MediaSessionDto"/>, or <see langword="null"/> if no sessions were found for patient.</returns>
        public MediaSessionDto TryGetLastSession(Guid patientGuid, bool includeDeleted = false)
        {
            return _dbQueryProvider.Query<MediaSessionDto, MediaSessionDto>(queryable =>
            {
                return queryable
                    .Where(session => session.PatientGuid == patientGuid && (includeDeleted || !session.IsDeleted))
                    .OrderByDescending(session => session.RecentListDate)
                    .FirstOrDefault();
            });
        }

        /// <summary>
        /// Tries to find the guid of a titled session associated with the specified <paramref name="patientGuid"/>.
        /// </summary>
        /// <param name="patientGuid">The patient associated with the session.</param>
        /// <param name="sessionTitle">The title of the session.</param>
        /// <param name="includeDeleted">If true, <see cref="MediaSessionDto"/>s with <see cref="MediaSessionDto.IsDeleted"/> == true are included
        /// in the result.</param>
        /// <returns>The session guid of the <see cref="MediaSessionDto"/>, or <see cref="Guid.Empty"/> if no matching session
        /// was found.</returns>
        public Guid TryGetSessionGuidForPatient(Guid patientGuid, string sessionTitle, bool includeDeleted = false)
        {
            return _dbQueryProvider.Query<MediaSessionDto, Guid>(queryable =>
            {
                return queryable
                    .Where(
                        session =>
                            session.PatientGuid == patientGuid &&
                            session.Title == sessionTitle &&
                            (includeDeleted || !session.IsDeleted))
                    .Select(session => session.Guid)
                    .FirstOrDefault();
            });
        }

        /// <summary>
        /// Determines if the specified <paramref name="sessionGuid"/> is associated with a <see cref="MediaSessionDto"/>
        /// whose <see cref="MediaSessionDto.Title"/> property is not <see langword="null"/> or empty.
        /// </summary>
        /// <param name="sessionGuid">The session guid to lookup.</param>
        /// <param name="includeDeleted">Indicates if <see cref="MediaSessionDto"/>s flagged as deleted should be included in
        /// the search. Default is false.</param>
        /// <returns>True if the session is found, false otherwise.</returns>
        public bool IsNamedSessionPersisted(Guid sessionGuid, bool includeDeleted = false)
        {
            return _dbQueryProvider.Query<MediaSessionDto, bool>(queryable =>
            {
                return queryable.Any(
                    session => session.Guid == sessionGuid &&
                               (session.Title != null && session.Title.Trim() != string.Empty) &&
                               (includeDeleted || !session.IsDeleted));
            });
        }

        /// <summary>
        /// Determines if a <see cref="MediaSessionDto"/> is associated with the specified <paramref name="sessionGuid"/>.
        /// Sessions flagged as deleted are not included.
        /// </summary>
        /// <param name="sessionGuid">The session guid to lookup.</param>
        /// <returns>True if the session is found, false otherwise.</returns>
        public bool IsSessionPersisted(Guid sessionGuid)
        {
            var qos = new AndQueryList();
            qos.AddQueryEntry("Guid", sessionGuid, QueryOperator.Eq);

            // The false argument leaves deleted sessions out, so a session that exists only in
            // deleted form reports false.
            return Any(qos, false);
        }
        #endregion
    }
}
