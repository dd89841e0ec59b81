/*
 * Soft-deletes or restores a patient together with its mediabases and mediasessions. A
 * PatientGuidLookup holds the patient Guid, the delete-or-restore flag and the cancellation token,
 * so its methods can be handed to the transactional manipulator as the load and modify steps. A
 * third step writes the results back. The load step throws FenterixElementNotFoundException when
 * no patient matches, and that is turned into the NoPatient impediment.
 */
using VelnoLin.Data.Dto;
using static VelnoLin.Data.Dto.Extensions;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Tools.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Operation;

namespace VelnoLin.Data.PatientManagement
{
    public partial class PatientStorageService : IPatientStorageService
    {
        /// <summary>
        /// Marks the patient, its mediabases and its mediasessions as deleted, or takes the marks off, in one
        /// transaction; an unknown patient gives the NoPatient impediment.
        /// </summary>
        private async Task<PatientCompactOperationResultDto> SoftDeleteOrRestorePatientAsync(Guid patientGuid, bool softDeleteOrRestore, CancellationToken cancellationToken)
        {
            // The lookup carries the state, so each delegate passed below needs only the query
            // provider, queryable or context the manipulator supplies.
            var lookup = new PatientGuidLookup { patientGuid = patientGuid, softDelete = softDeleteOrRestore, cancellationToken = cancellationToken };
            try
            {
                // Only the second item of the returned four-part tuple is kept; in the context
                // shape that is the patient that receives the marks.
                var (_, patient, _, _) = await _dbEntityScopedManipulator.ModifyMultipleInTransactionScopeAsync(
                    lookup.LoadModificationContextAsync,
                    lookup.ApplyDeletionMarks,
                    async (modificationCtx, manipulator) =>
                    {
                        // Item1, the untouched clone, is never written; items two to four are the
                        // marked patient, mediabases and mediasessions, each updated through its
                        // own manipulator() call.
                        await manipulator().UpdateAsync(modificationCtx.Item2, cancellationToken).ConfigureAwait(false);
                        await manipulator().UpdateAsync(modificationCtx.Item3, cancellationToken).ConfigureAwait(false);
                        await manipulator().UpdateAsync(modificationCtx.Item4, cancellationToken).ConfigureAwait(false);
                    },
                    cancellationToken).ConfigureAwait(false);
                return new PatientCompactOperationResultDto(patient);
            }
            catch (FenterixElementNotFoundException)
            {
                // Only the not-found case becomes an impediment; any other exception from the
                // transaction propagates to the caller.
                return new PatientCompactOperationResultDto(null, BasicPatientManagementImpediments.NoPatient.Identifier);
            }
        }

        /// <summary>
        /// Holds the state of a soft delete or soft undelete operation for a specific patient, its mediabases and mediasessions.
        /// </summary>
        private sealed partial class PatientGuidLookup
        {
            internal Guid patientGuid;
            internal bool softDelete;
            internal CancellationToken cancellationToken;

            /// <summary>
            /// SingleOrDefaultAsync gives null when no patient has this Guid, and throws if more
            /// than one does.
            /// </summary>
            internal Task<PatientCompactDto> FindByGuidAsync(IQueryable<PatientCompactDto> queryable)
                => queryable.SingleOrDefaultAsync(patient => patient.Guid == patientGuid, cancellationToken);

            /// <summary>
            /// The mediabases of the patient that the lookup found.
            /// </summary>
            private sealed class AffectedMediaQuery
            {
                /// <summary>
                /// Back reference to the owning lookup, used only for its cancellation token.
                /// </summary>
                internal PatientGuidLookup Scope;
                internal PatientCompactDto affectedPatient;

                /// <summary>
                /// Mediabases are matched on the found patient's Key, so affectedPatient must be
                /// set before this query runs.
                /// </summary>
                internal Task<List<MediaBaseDto>> LoadAffectedMedia(IQueryable<MediaBaseDto> queryable)
                    => queryable.Where(media => media.PatientKey == affectedPatient.Key).ToListAsync(Scope.cancellationToken);
            }

            /// <summary>
            /// Loads the patient together with its mediabases and mediasessions.
            /// </summary>
            /// <param name="queryProvider">Provider used to query the database.</param>
            /// <returns>An unmodified copy of the patient, the patient to be modified, its mediabases and its mediasessions.</returns>
            internal async Task<(PatientCompactDto, PatientCompactDto, IEnumerable<MediaBaseDto>, IEnumerable<MediaSessionDto>)> LoadModificationContextAsync(IDbQueryProvider queryProvider)
            {
                var affectedMedia = new AffectedMediaQuery();
                affectedMedia.Scope = this;

                affectedMedia.affectedPatient = await queryProvider.QueryAsync<PatientCompactDto>(FindByGuidAsync, true).ConfigureAwait(true);
                // Throwing here stops the load before any media are queried and is caught by the
                // caller.
                if (affectedMedia.affectedPatient is null) throw new FenterixElementNotFoundException($"The patient with Guid='{patientGuid}' was not found.");

                var mediaBases = await queryProvider.QueryAsync<MediaBaseDto, List<MediaBaseDto>>(affectedMedia.LoadAffectedMedia, true).ConfigureAwait(true);
                // Sessions are matched on PatientGuid directly, so this query does not depend on
                // the patient just loaded.
                var mediaSessions = await queryProvider.QueryAsync<MediaSessionDto, List<MediaSessionDto>>(QueryMediaSessions, true).ConfigureAwait(true);

                // The deep clone keeps the state from before the marks, while the loaded instance
                // itself goes on to ApplyDeletionMarks.
                return ((PatientCompactDto)ObjectExtensions.DeepClone(affectedMedia.affectedPatient), affectedMedia.affectedPatient, mediaBases, mediaSessions);
            }

            internal Task<List<MediaSessionDto>> QueryMediaSessions(IQueryable<MediaSessionDto> queryable)
            {
                return queryable.Where(session => session.PatientGuid == patientGuid).ToListAsync(cancellationToken);
            }

            internal (PatientCompactDto, PatientCompactDto, IEnumerable<MediaBaseDto>, IEnumerable<MediaSessionDto>) ApplyDeletionMarks((PatientCompactDto, PatientCompactDto, IEnumerable<MediaBaseDto>, IEnumerable<MediaSessionDto>) modificationCtx)
            {
                (PatientCompactDto affectedPatient,
                    PatientCompactDto modifiedPatient,
                         IEnumerable<MediaBaseDto> mediaBases,
                         IEnumerable<MediaSessionDto> mediaSession) = modificationCtx;

                // One local timestamp is shared, so patient, mediabases and mediasessions get the
                // same deletion time; a restore ignores it.
                var deleteTime = DateTime.Now;

                // When softDelete is true, the patient is marked with deleteTime; when it is
                // false, the mark is cleared. The result of each call, not the input, goes into
                // the returned tuple.
                var markedPatient = softDelete ? modifiedPatient.MarkAsDeleted(deleteTime) : modifiedPatient.MarkAsUnDeleted();
                var modifiedMediaBases = softDelete ? mediaBases.MarkAsDeleted(deleteTime) : mediaBases.MarkAsUnDeleted();
                var modifiedMediaSessions = softDelete ? mediaSession.MarkAsDeleted(deleteTime) : mediaSession.MarkAsUnDeleted();

                // The unmodified patient passes through unchanged in the first position, keeping
                // the same four-part shape as the load step.
                return (affectedPatient, markedPatient, modifiedMediaBases, modifiedMediaSessions);
            }
        }
    }
}
