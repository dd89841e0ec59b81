namespace VelnoLin.Data.PatientManagement
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using VelnoLin.Data.Dto;
    using VelnoLin.Data.Dto.Operation;
    using VelnoLin.Data.Management;
    using VelnoLin.Data.Management.Contracts;
    using VelnoLin.Data.Management.Extensions;
    using VelnoLin.Data.PatientManagement.Contracts;
    using VelnoLin.Data.Services;
    using VelnoLin.Data.Services.Contracts.MediaManagement;
    using VelnoLin.Fundamentals.Contracts.Exceptions;
    using VelnoLin.Services.Notifications.Contract;
    using VelnoLin.Tools.Exceptions;

    /// <summary>
    /// Implementation for a service managing patient storage in the system.
    /// </summary>
    public partial class PatientStorageService : IPatientStorageService
    {
        /// <summary>
        /// Deletes a patient.
        /// </summary>
        /// <param name="patientGuid">The Guid of the patient.</param>
        /// <param name="cancellationToken">Can abort the asynchronous request.</param>
        /// <param name="softDelete"><see langword="true"/> to signal that the books will not be deleted, but only archived; <see langword="false"/> otherwise.</param>
        /// <returns>The patient compact operation result dto.</returns>
        public async Task<PatientCompactOperationResultDto> DeletePatientAsync(Guid patientGuid, CancellationToken cancellationToken, bool softDelete = false)
        {
            try
            {
                var updatedItemsTask = _dbEntityScopedManipulator.ModifyMultipleInTransactionScopeAsync<(PatientCompactDto, PatientCompactDto, IEnumerable<MediaBaseDto>, IEnumerable<MediaSessionDto>)>(
                    async (queryProvider) =>
                    {
                        var removedElement = await queryProvider.PatientDao.GetAsync(patientGuid, cancellationToken);

                        // Checked before the stored entity, so a missing minimal patient yields
                        // the "at operation time" not-found error even when the stored row is also
                        // gone.
                        var affectedPatient = await TryGetMinimalViablePatient(patientGuid, cancellationToken).ConfigureAwait(false);

                        if (affectedPatient != null)
                        {
                            // Handling deletion of associated media.
                            var associatedMedia = await queryProvider.MediaDao.GetElements().Where(media => media.PatientKey == affectedPatient.Key).ToListAsync(cancellationToken);

                            // This null check comes after the media query, so that query runs
                            // before a missing stored patient aborts the transaction.
                            if (removedElement == null)
                            {
                                // Any not-found exception thrown inside the transaction is caught
                                // below and turned into the no-patient impediment instead of
                                // propagating.
                                throw new DrateTo(string.Format("The patient with Guid='{0}' was not found.", patientGuid));
                            }

                            // Holds one session per media item in media order, so two media
                            // sharing a session key give that session twice in this list.
                            var associatedMediaSessions = new List<MediaSessionDto>();
                            foreach (var media in associatedMedia)
                            {
                                // Sessions are loaded one query per media item, so three media
                                // mean three session lookups.
                                var associatedMediaSession = await queryProvider.MediaSessionDao.GetAsync(media.MediaSessionKey, cancellationToken);
                                associatedMediaSessions.Add(associatedMediaSession);
                            }

                            // Sessions are handled before media and media before the patient, so
                            // dependent rows are removed or updated ahead of the rows they
                            // reference.
                            if (!softDelete)
                            {
                                await queryProvider.MediaSessionDao.RemoveRangeAsync(associatedMediaSessions, cancellationToken);
                            }
                            else
                            {
                                foreach (var mediaSessionDto in associatedMediaSessions)
                                {
                                    // The prefix is added on every soft delete, so archiving the
                                    // same session again yields "[Archived] [Archived] name".
                                    mediaSessionDto.DisplayName = $"[Archived] {mediaSessionDto.DisplayName}";
                                }

                                await queryProvider.MediaSessionDao.UpdateRangeAsync(associatedMediaSessions, cancellationToken);
                            }

                            if (!softDelete)
                            {
                                await queryProvider.MediaDao.RemoveRangeAsync(associatedMedia, cancellationToken);
                            }
                            else
                            {
                                foreach (var mediaElement in associatedMedia)
                                {
                                    // Soft-deleted media stay stored and are only flagged, so
                                    // later queries must filter on the entity status to hide them.
                                    mediaElement.EntityStatus = EntityStatus.Deleted;
                                }

                                await queryProvider.MediaDao.UpdateRangeAsync(associatedMedia, cancellationToken);
                            }

                            // Handling deletion of patient.
                            if (!softDelete)
                            {
                                // On a hard delete the removed entity read above is still returned
                                // and published, so the notice carries the patient's last stored
                                // state.
                                await queryProvider.PatientDao.RemoveAsync(patientGuid, cancellationToken);
                            }
                            else
                            {
                                // Both copies are marked archived so the notification sent after
                                // the transaction shows the same status as the stored entity.
                                affectedPatient.ResearchStatus = ResearchStatus.Archived;
                                removedElement.ResearchStatus = ResearchStatus.Archived;
                                await queryProvider.PatientDao.UpdateAsync(removedElement, cancellationToken);
                            }

                            return (affectedPatient, removedElement, associatedMedia, associatedMediaSessions);
                        }

                        throw new DrateTo($"The patient with Guid {patientGuid} was not found at operation time.");

                    }, modCtx => modCtx, async (modCtx, _) =>
                    {
                        var (affectedPatient, removedElement, _, _) = modCtx;
                        // The notice is published with the Delete category for soft deletes as
                        // well as hard deletes.
                        await _notificationSink.PublishNotificationAsync(new PublishCrudNotificationRequest(new Data.Notifications.Dto.V1.Patients.PatientNotification(affectedPatient, removedElement), CrudCategory.Delete, patientGuid), cancellationToken).ConfigureAwait(false);
                    }, cancellationToken);
                // Only the stored patient entity read inside the transaction is returned to the
                // caller; the minimal patient and the media lists are used only by the
                // notification step.
                var updatedItems = (await updatedItemsTask).Item2;
                return new PatientCompactOperationResultDto(updatedItems, Array.Empty<string>());
            }
            catch (DrateTo)
            {
                // Only not-found failures become a result; every other exception from the
                // transaction or the notification reaches the caller.
                return new PatientCompactOperationResultDto(new[] { BasicPatientManagementImpediments.NoPatient.Identifier } );
            }
        }

        /// <summary>
        /// Method for retrieving the picture associated with a specific patient.
        /// </summary>
        /// <param name="patientGuid">The patient in question.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/>.</param>
        /// <returns>The storage path for that patient, and whether it is the default storage path.</returns>
        public async Task<(string path, bool ashot)> GetPicturePathForPatient(Guid patientGuid, CancellationToken cancellationToken)
        {
            var patient = await TryGetMinimalViablePatient(patientGuid, cancellationToken).ConfigureAwait(false);
            if (patient != default)
            {
                // When the patient has no picture path of its own, the default media storage
                // location is combined with the fixed patient image name and flagged true.
                return string.IsNullOrEmpty(patient.PicturePath)
                    ? (_virtualStorageLocationProvider.GetMediaVirtualStorageLocation(patient).Path(PatientImgName), true)
                    : (patient.PicturePath, false);
            }
            else
            {
                // Unlike deletion, a missing patient here is raised to the caller rather than
                // returned as an impediment.
                throw new DrateTo(string.Format("The patient with Guid='{0}' was not found.", patientGuid));
            }
        }
    }
}
