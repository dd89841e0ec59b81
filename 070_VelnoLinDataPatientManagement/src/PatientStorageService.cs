using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using static VelnoLin.Data.Dto.Extensions;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Notifications.Dto.V1;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Fundamentals.Contracts.Abstraction;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Data.PatientManagement;

/// <inheritdoc />
public partial class PatientStorageService : IPatientStorageService
{
    public const string PatientImgName = "PatientImage";
    private readonly IChunkRepository _chunkRepository;
    private readonly IDbQueryProvider _dbQueryProvider;
    private readonly IDbEntityScopedManipulator _dbEntityScopedManipulator;
    private readonly ISecureMediaShare _mediaShare;
    private readonly INotificationSendingManager _notificationSink;
    private readonly IVirtualStorageLocationProvider _virtualStorageLocationProvider;

    /// <inheritdoc />
    public async Task<PatientPDataPathOperationResultDto> GetPDataPathAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        var patient = await TryGetMinimalViablePatient(patientGuid, cancellationToken).ConfigureAwait(false);
        // An unknown GUID yields a result carrying the NoPatient impediment instead of an
        // exception or a null result.
        if (patient is null) return new PatientPDataPathOperationResultDto { Impediment = new VelnoLin.Data.Dto.Operation.ImpedimentDto(BasicPatientManagementImpediments.NoPatient.Identifier) };

        // The folder is derived from the minimal patient, which holds only the GUID's first and
        // last name, and is then rooted under the share's UNC path.
        var patientFolderName = _virtualStorageLocationProvider.GetPatientVirtualStorageLocation(patient);
        var patientPDataPath = Path.Combine(_mediaShare.UncPath, patientFolderName);
        return new PatientPDataPathOperationResultDto { PDataPath = patientPDataPath };
    }

    /// <inheritdoc />
    public async Task<PatientImagePathInfoDto> TryGetPatientImagePathAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        // SingleOrDefault returns null for an unknown GUID and throws if the GUID matches more
        // than one patient.
        var pathInfo =
            await _dbQueryProvider
                .PatientQueryingOperations
                .Section(q => q
                    .SingleOrDefaultAsync(pat => pat.Guid == patientGuid, pat => new PatientImagePathInfoDto { Path = pat.PicturePath }, cancellationToken))
                .ConfigureAwait(false);

        return pathInfo;
    }

    /// <inheritdoc />
    public async Task<Stream> TryLoadPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        var (path, noImage) = await GetPatientImagePathOrDefaultAsync(patientGuid, cancellationToken).ConfigureAwait(false);
        // With no stored path, the image comes from the chunk under this fixed GUID with the same
        // semantic name. Every patient without a picture therefore shares that one default chunk.
        var (chunk, _) = !noImage
            ? await _chunkRepository.ReadChunkAsync(patientGuid, PatientImgName, cancellationToken)
            : await _chunkRepository.ReadChunkAsync(Guid.Parse("ABD3DB4D-44D6-493E-8C88-E0BC21C496DD"), PatientImgName, cancellationToken);

        // A null result means no chunk was found under the chosen key, whether the patient's own
        // or the default.
        return chunk?.DataStream;
    }

    /// <inheritdoc />
    public async Task SavePatientImageAsync(Guid patientGuid, Stream patientImage, CancellationToken cancellationToken = default)
    {
        // The image state is read before the chunk is stored, so noImage reflects the patient as
        // it was before this call.
        var (_, noImage) = await GetPatientImagePathOrDefaultAsync(patientGuid, cancellationToken).ConfigureAwait(false);

        await _chunkRepository.StoreChunkAsync(
            new ChunkDto(config =>
            {
                config.Guid = patientGuid;
                config.ArbitrarySemanticIdentifier = PatientImgName;
                // The checksum is computed from the stream before it is handed over as DataStream.
                // The storage side therefore receives the stream at whatever position the checksum
                // leaves it.
                config.Checksum = Util.GetChecksum(patientImage);
                // Length requires a seekable stream. A non-seekable stream throws here, before
                // anything is stored.
                config.ByteSize = patientImage.Length;
                config.DataStream = patientImage;
            }), cancellationToken);

        // The second lookup runs only when noImage is false, because the || operator
        // short-circuits.
        if (noImage || string.IsNullOrWhiteSpace((await TryGetPatientImagePathAsync(patientGuid, cancellationToken).ConfigureAwait(false))?.Path))
        {
            await _dbEntityScopedManipulator.PatchPatientAsync(
                patientGuid,
                patientToModify =>
                {
                    patientToModify.PicturePath = null;
                    return patientToModify;
                },
                cancellationToken);
        }
    }

    /// <inheritdoc />
    public async Task<PatientCompactOperationResultDto> SoftDeletePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        // The failure is reported through the notification sink and then rethrown, so callers
        // still see the original exception.
        try
        {
            return await ModifyPatientDeletionStateCascadeAsync(patientGuid, softDelete: true, cancellationToken);
        }
        catch (Exception ex)
        {
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Deletion failure",
                Message = $"Failed to soft-delete patient with guid {patientGuid} and its data.",
                DetailsTitle = "Exception encountered as follows",
                DetailsMessage = string.IsNullOrWhiteSpace(ex.StackTrace) ? ex.Message : $"{ex.Message}{Environment.NewLine}{ex.StackTrace}",
            });
            // Using throw; rather than throw ex; keeps the original stack trace.
            throw;
        }
    }

    /// <inheritdoc />
    public async Task<PatientCompactOperationResultDto> SoftRestorePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        try
        {
            return await ModifyPatientDeletionStateCascadeAsync(patientGuid, softDelete: false, cancellationToken);
        }
        catch (Exception ex)
        {
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Restoration failure",
                Message = $"Failed to soft-restore patient with guid {patientGuid} and its data.",
                DetailsTitle = "Exception encountered as follows",
                DetailsMessage = string.IsNullOrWhiteSpace(ex.StackTrace) ? ex.Message : $"{ex.Message}{Environment.NewLine}{ex.StackTrace}",
            });
            throw;
        }
    }

    /// <inheritdoc />
    public async Task<PatientCompactOperationResultDto> SavePatientAsync(PatientCompactDto patientDto, CancellationToken cancellationToken = default)
    {
        try
        {
            // CreateOrUpdatePatientAsync is expected to record any impediment on the DTO itself,
            // which is read back through the IVelnoLinOperation view below.
            await _dbEntityScopedManipulator.CreateOrUpdatePatientAsync(patientDto, cancellationToken);

            return new PatientCompactOperationResultDto
            {
                PatientWithChanges = patientDto,
                Impediment = ((IVelnoLinOperation)patientDto).ExecutionImpediment
            };
        }
        catch (Exception ex)
        {
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Save failure",
                Message = $"Failed to save patient with guid {patientDto.Guid}.",
                DetailsTitle = "Exception encountered as follows",
                DetailsMessage = string.IsNullOrWhiteSpace(ex.StackTrace) ? ex.Message : $"{ex.Message}{Environment.NewLine}{ex.StackTrace}"
            });
            throw;
        }
    }

    /// <inheritdoc />
    public async Task DeletePatientPermanentlyAsync(int patientId, CancellationToken cancellationToken = default)
    {
    }

    /// <summary>
    /// The patient row is switched first. If that reports an impediment, chunks, cases and trials
    /// are left untouched and the impediment is returned as is.
    /// </summary>
    private async Task<PatientCompactOperationResultDto> ModifyPatientDeletionStateCascadeAsync(Guid patientGuid, bool softDelete, CancellationToken cancellationToken = default)
    {
        var pOperation = await _dbEntityScopedManipulator.SoftDeleteOrRestorePatientAsync(patientGuid, softDeleteOrRestore: softDelete, cancellationToken);
        if (pOperation.Impediment is not null)
        {
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Affected 0 records.",
                Message = "Request resulted in no affected records.",
                DetailsMessage = ((ImpedimentDto)pOperation.Impediment)?.Message
            });
            // The caller receives the impediment in the result rather than an exception, so the
            // wrapping catch does not send a second notification.
            return pOperation;
        }

        // A count of zero only raises a notification and does not stop the cascade. A patient with
        // no chunks, cases or trials is still deleted or restored, and the patient result is
        // returned.
        if (0 == await _chunkRepository.SoftDeleteOrRestoreChunksByPatientAsync(patientGuid, softDeleteOrRestore: softDelete, cancellationToken))
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Affected 0 records.",
                Message = "Patient chunk requests resulted in no affected records."
            });

        if (0 == await _dbEntityScopedManipulator.SoftDeleteOrRestoreCasesByPatientAsync(patientGuid, softDeleteOrRestore: softDelete, cancellationToken))
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Affected 0 records.",
                Message = "Patient case requests resulted in no affected records."
            });

        if (0 == await _dbEntityScopedManipulator.SoftDeleteOrRestoreTrialsByPatientAsync(patientGuid, softDeleteOrRestore: softDelete, cancellationToken))
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Affected 0 records.",
                Message = "Patient trial requests resulted in no affected records."
            });

        return pOperation;
    }

    private async Task<(string picturePath, bool noImage)> GetPatientImagePathOrDefaultAsync(Guid patientGuid, CancellationToken cancellationToken)
    {
        var path = await TryGetPatientImagePathAsync(patientGuid, cancellationToken).ConfigureAwait(false);
        // Null and empty both count as "no image". Whitespace-only paths do not, so a path of "
        // " still reads the patient's own chunk.
        var noImage = path?.Path is null or "";
        return (path?.Path, noImage);
    }

    /// <summary>
    /// Only the first and last name are projected, which is the minimum needed to derive the
    /// storage location.
    /// </summary>
    private async Task<PatientDto?> TryGetMinimalViablePatient(Guid patientGuid, CancellationToken cancellationToken)
    {
        return await _dbQueryProvider
            .PatientQueryingOperations
            .Section(q =>
                q.Where(pat => pat.Guid == patientGuid)
                 .SelectDtoPopulatedWith(pat => new PatientDto { FirstName = pat.FirstName, LastName = pat.LastName })
                 .SingleOrDefaultAsync(cancellationToken));
    }
}
