/*
 * Stores or clears a patient's picture. The incoming stream is buffered in memory and then either
 * written as a chunk at the path looked up for the patient, or, when there is no data, the
 * patient's picture path is set to null in a transactional update. When the lookup reports an
 * existing picture, the row update and the chunk write run in the same transaction-scope callback.
 * After either branch completes, an image-changed notification is published for the patient.
 */
using VelnoLin.Data.Dto;
#pragma warning disable 1591

#nullable enable
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Images;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Services.Notifications.Contract;
using NHibernate.Linq;

namespace VelnoLin.Data.PatientManagement
{
    /// <inheritdoc cref="IPatientStorageService"/>
    public partial class PatientStorageService : IPatientStorageService
    {
        /// <inheritdoc />
        public async Task SavePatientImageAsync(Guid patientGuid, System.IO.Stream patientImage, CancellationToken cancellationToken)
        {
            var (picturePath, pictureExists) = await GetPicturePathForPatient(patientGuid, cancellationToken).ConfigureAwait(false);

            // A null input or Stream.Null yields no buffer; C# allows a null resource in using and
            // then skips disposal. Buffering gives a known Length and a seekable stream to hand to
            // the chunk repository.
            using (var memoryStream = patientImage == null || patientImage == System.IO.Stream.Null ? null : new System.IO.MemoryStream())
            {
                if (memoryStream != null)
                {
                    await patientImage!.CopyToAsync(memoryStream).ConfigureAwait(false);
                }

                // A stream that copies zero bytes falls through to the clearing branch, exactly
                // like a null input.
                if (memoryStream != null && memoryStream.Length > 0)
                {
                    if (pictureExists)
                    {
                        // FirstAsync throws if no patient row has this Guid, so nothing is
                        // written.
                        await _dbEntityScopedManipulator.ModifyInTransactionScopeAsync<PatientDto>(
                            source => source.FirstAsync(person => person.Guid == patientGuid, cancellationToken),
                            person =>
                            {
                                person.PicturePath = picturePath;
                                return person;
                            },
                            async (modifiedEntity, factory) =>
                            {
                                await factory().UpdateAsync(modifiedEntity, cancellationToken).ConfigureAwait(false);
                                // The chunk write follows the row update inside the same callback,
                                // so an exception here propagates out of the transaction scope.
                                await _chunkRepository.SaveOrReplaceChunkAsync(picturePath, memoryStream, cancellationToken).ConfigureAwait(false);
                            },
                            cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        await _chunkRepository.SaveOrReplaceChunkAsync(picturePath, memoryStream, cancellationToken).ConfigureAwait(false);
                    }
                }
                else
                {
                    // Clearing only nulls the stored path; no chunk is deleted or written here.
                    await _dbEntityScopedManipulator.ModifyInTransactionScopeAsync<PatientDto>(
                        source => source.FirstAsync(person => person.Guid == patientGuid, cancellationToken),
                        person =>
                        {
                            person.PicturePath = null;
                            return person;
                        },
                        async (modifiedEntity, factory) =>
                        {
                            await factory().UpdateAsync(modifiedEntity, cancellationToken).ConfigureAwait(false);
                        },
                        cancellationToken).ConfigureAwait(false);
                }
            }

            // The notification is sent only after the chosen branch finishes without throwing.
            await _notificationSink.PublishNotificationAsync(
                new PublishUseCaseNotificationRequest(new VelnoLin.Data.Notifications.Dto.V1.Images.PatientImageChangedNotification(patientGuid)),
                cancellationToken).ConfigureAwait(false);
        }
    }
}
