/*
 * Serves patient storage operations: finding a patient's data folder on the media share, reading
 * the stored picture path and image, and soft-deleting, restoring or saving patient records. Reads
 * go through the query provider using small projections. The folder path joins the share's UNC
 * root with a per-patient location built from the projected patient. The delete, restore and save
 * calls hand the work to cascade helpers; when a helper throws, they queue an exception
 * notification and then rethrow the same exception.
 */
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
    /// <summary>
    /// Its UncPath is the root that every patient folder name is combined onto in
    /// GetPDataPathAsync.
    /// </summary>
    private readonly ISecureMediaShare _mediaShare;
    /// <summary>
    /// Receives every failure and impediment notification raised in this class.
    /// </summary>
    private readonly INotificationSendingManager _notificationSink;
    /// <summary>
    /// Turns a projected patient into its folder name below the media share.
    /// </summary>
    private readonly IVirtualStorageLocationProvider _virtualStorageLocationProvider;

    public PatientStorageService(IChunkRepository chunkRepository, IDbQueryProvider dbQueryProvider, IDbEntityScopedManipulator dbEntityScopedManipulator,
        ISecureMediaShare mediaShare, INotificationSendingManager notificationSink, IVirtualStorageLocationProvider virtualStorageLocationProvider)
    {
        _chunkRepository = chunkRepository;
        _dbQueryProvider = dbQueryProvider;
        _dbEntityScopedManipulator = dbEntityScopedManipulator;
        _mediaShare = mediaShare;
        _notificationSink = notificationSink;
        _virtualStorageLocationProvider = virtualStorageLocationProvider;
    }

    /// <inheritdoc />
    public async Task<PatientPDataPathOperationResultDto> GetPDataPathAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        // Only the minimal projection is loaded; an unknown guid gives null, and the result then
        // carries the NoPatient impediment instead of a path.
        var patient = await TryGetMinimalViablePatient(patientGuid, cancellationToken).ConfigureAwait(false);
        if (patient is null) return new PatientPDataPathOperationResultDto { Impediment = new VelnoLin.Data.Dto.Operation.ImpedimentDto(BasicPatientManagementImpediments.NoPatient.Identifier) };

        var patientFolderName = _virtualStorageLocationProvider.GetPatientVirtualStorageLocation(patient);
        // Path.Combine joins with the platform separator, e.g. a root of \\host\share and a folder
        // of Doe_7 give \\host\share\Doe_7; if the folder name is itself rooted, Path.Combine
        // returns it alone and drops the share root.
        var patientPDataPath = Path.Combine(_mediaShare.UncPath, patientFolderName);
        return new PatientPDataPathOperationResultDto { PDataPath = patientPDataPath };
    }

    /// <inheritdoc />
    public async Task<PatientImagePathInfoDto> TryGetPatientImagePathAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        // Callers must handle a null result when no patient matches, and also a result whose Path
        // is null or empty when the patient has no picture, as GetPatientImagePathOrDefaultAsync
        // does.
        return
            await _dbQueryProvider
                .QueryAsync<PatientDto, PatientImagePathInfoDto>(q => q
                    .SingleOrDefaultAsync(pat => pat.Guid == patientGuid, pat => new PatientImagePathInfoDto { Path = pat.PicturePath }, cancellationToken), false)
                .ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<Stream> TryLoadPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        // The chunk at the patient's stored picture path; null when the patient has none.
        return await GetPatientImageAsync(patientGuid, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<PatientCompactOperationResultDto> SoftDeletePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        try
        {
            // Soft delete and restore share one helper and differ only in the flag passed.
            return await ModifyPatientDeletionStateCascadeAsync(patientGuid, softDelete: true, cancellationToken);
        }
        catch (Exception ex)
        {
            // When the stack trace is blank only the exception message is sent; otherwise message
            // and trace are joined by a newline.
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Deletion failure",
                Message = $"Failed to soft-delete patient with guid {patientGuid} and its data.",
                DetailsTitle = "Exception encountered as follows",
                DetailsMessage = string.IsNullOrWhiteSpace(ex.StackTrace) ? ex.Message : $"{ex.Message}{System.Environment.NewLine}{ex.StackTrace}",
            });
            // A bare throw keeps the original stack trace, so callers see both the notification
            // and the unchanged exception.
            throw;
        }
    }

    /// <inheritdoc />
    public async Task<PatientCompactOperationResultDto> SoftRestorePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default)
    {
        try
        {
            // The same cascade as soft delete, with the flag false so the records are switched
            // back.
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
                DetailsMessage = string.IsNullOrWhiteSpace(ex.StackTrace) ? ex.Message : $"{ex.Message}{System.Environment.NewLine}{ex.StackTrace}",
            });
            throw;
        }
    }

    /// <inheritdoc />
    public async Task<PatientCompactOperationResultDto> SavePatientAsync(PatientCompactDto patientDto, CancellationToken cancellationToken = default)
    {
        try
        {
            // The validation, duplicate check and write of SavePatientAsyncCascade; a refused record comes back with
            // its impediments.
            return await SavePatientAsyncCascade(patientDto, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // The notification names the patient by the guid of the DTO that was being saved.
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Save failure",
                Message = $"Failed to save patient with guid {patientDto.Guid}.",
                DetailsTitle = "Exception encountered as follows",
                DetailsMessage = string.IsNullOrWhiteSpace(ex.StackTrace) ? ex.Message : $"{ex.Message}{System.Environment.NewLine}{ex.StackTrace}"
            });
            throw;
        }
    }

    /// <inheritdoc />
    public async Task DeletePatientPermanentlyAsync(int patientId, CancellationToken cancellationToken = default)
    {
    }

    /// <summary>
    /// The patient, its media and its sessions are switched together. If that reports an impediment, it is
    /// announced and returned as is.
    /// </summary>
    private async Task<PatientCompactOperationResultDto> ModifyPatientDeletionStateCascadeAsync(Guid patientGuid, bool softDelete, CancellationToken cancellationToken = default)
    {
        // The flag is passed through unchanged; this call does the switching itself, and the lines
        // below only react to its result.
        var pOperation = await SoftDeleteOrRestorePatientAsync(patientGuid, softDeleteOrRestore: softDelete, cancellationToken);
        // Any impediment at all is treated as zero affected records; the details list the
        // impediment keys joined by commas, e.g. keys A and B give "A, B".
        if (pOperation.Impediments.Any())
        {
            _notificationSink.EnqueueNotification(new ExceptionNotification
            {
                Type = ExceptionNotification.ExceptionTypes.Normal,
                Title = "Affected 0 records.",
                Message = "Request resulted in no affected records.",
                DetailsMessage = string.Join(", ", pOperation.Impediments.Select(impediment => impediment.Key))
            });
            // The result is returned unchanged, so the caller can still read the impediments after
            // the notification.
            return pOperation;
        }

        return pOperation;
    }

    /// <summary>
    /// noImage is true for an unknown patient, a null path or an empty path; a path of only spaces
    /// counts as an image, because the check matches null or "" only.
    /// </summary>
    private async Task<(string picturePath, bool noImage)> GetPatientImagePathOrDefaultAsync(Guid patientGuid, CancellationToken cancellationToken)
    {
        var path = await TryGetPatientImagePathAsync(patientGuid, cancellationToken).ConfigureAwait(false);
        var noImage = path?.Path is null or "";
        return (path?.Path, noImage);
    }

    /// <summary>
    /// Only the key, the names and the picture path are projected, the minimum needed to derive the
    /// storage location and the picture's path.
    /// </summary>
    private async Task<PatientDto?> TryGetMinimalViablePatient(Guid patientGuid, CancellationToken cancellationToken)
    {
        // The other members of the returned PatientDto stay at their defaults, so this object only
        // holds the key, names and picture path.
        return await _dbQueryProvider
            .QueryAsync<PatientDto, PatientDto>(q =>
                q.Where(pat => pat.Guid == patientGuid)
                 .Select(pat => new PatientDto { Key = pat.Key, FirstName = pat.FirstName, LastName = pat.LastName, PicturePath = pat.PicturePath })
                 .SingleOrDefaultAsync(cancellationToken), false);
    }
}
