/*
 * Finds the newest creation time among a patient's non-deleted media and publishes it with the
 * patient key as an UpdateLastMediaEvent, in blocking and async forms. Each public update method
 * checks its inputs, queries the date, then publishes, in that order. The query and publish steps
 * are protected virtual, so a subclass can replace either one.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Services.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Data.MediaManagement;

/// <summary>
/// Holds no state; every dependency comes in as a method argument.
/// </summary>
internal class LastMediaDateUpdater
{
    public void DoUpdateLastMediaDate(int? patientKey, Dto.MediaBaseDescriptorDto mediaDescriptor, string filePath, IDbQueryProvider dbQueryProvider, IFenterixEventAggregator eventAggregator)
    {
        // Runs only with a patient key, and skips media whose category needs a file but has no
        // path: RasterImage with a null filePath publishes nothing, while a null descriptor or a
        // VideoSequence publishes.
        if (patientKey.HasValue && (mediaDescriptor is null || !NeedsFilePath(mediaDescriptor.Category) || filePath is not null))
        {
            var latestMedia = GetLatestCreationTimeForPatient(patientKey.Value, dbQueryProvider);

            PublishNewLastMediaEvent(eventAggregator, patientKey.Value, latestMedia);
        }
    }

    /// <summary>
    /// Same guard and steps as the blocking version, awaited with cancellation.
    /// </summary>
    public async Task DoUpdateLastMediaDateAsync(int? patientKey, Dto.MediaBaseDescriptorDto mediaDescriptor, string filePath, IDbQueryProvider dbQueryProvider, IFenterixEventAggregator eventAggregator, CancellationToken cancellationToken)
    {
        if (patientKey.HasValue && (mediaDescriptor is null || !NeedsFilePath(mediaDescriptor.Category) || filePath is not null))
        {
            var latestMedia = await GetLatestCreationTimeForPatientAsync(patientKey.Value, dbQueryProvider, cancellationToken).ConfigureAwait(false);

            await PublishNewLastMediaEventAsync(eventAggregator, patientKey.Value, latestMedia, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// VideoSequence and any unlisted category don't need a file; RasterImage, Documentation and
    /// Audio do.
    /// </summary>
    public bool NeedsFilePath(Tools.Extensions.Media.MediaCategory category)
    {
        return category switch
        {
            Tools.Extensions.Media.MediaCategory.VideoSequence => false,
            Tools.Extensions.Media.MediaCategory.RasterImage => true,
            Tools.Extensions.Media.MediaCategory.Documentation => true,
            Tools.Extensions.Media.MediaCategory.Audio => true,
            _ => false
        };
    }

    /// <summary>
    /// Orders the patient's non-deleted media newest first and takes the first creation time, or
    /// null when none match.
    /// </summary>
    protected virtual DateTime? GetLatestCreationTimeForPatient(int patientKey, IDbQueryProvider dbQueryProvider)
    {
        return dbQueryProvider.Query<Dto.MediaBaseDto, TimeStamped<DateTime>>(queryable =>
            queryable.Where(x => x.PatientKey == patientKey && !x.IsDeleted)
            .OrderByDescending(x => x.CreationTimeStamp)
            .Select(media => new TimeStamped<DateTime>(media.CreationTimeStamp))
            .FirstOrDefault())?.CreationTimeStamp;
    }

    protected virtual async Task<DateTime?> GetLatestCreationTimeForPatientAsync(int patientKey, IDbQueryProvider dbQueryProvider, CancellationToken cancellationToken)
    {
        var result = await dbQueryProvider.QueryAsync<Dto.MediaBaseDto, TimeStamped<DateTime>>(queryable =>
             queryable.Where(x => x.PatientKey == patientKey && !x.IsDeleted && x.Descriptor.IsDisplayable)
             .OrderByDescending(x => x.CreationTimeStamp)
             .Select(media => new TimeStamped<DateTime>(media.CreationTimeStamp))
             .FirstOrDefaultAsync(cancellationToken), false).ConfigureAwait(false);

        // Null when the query found no matching media.
        return result?.CreationTimeStamp;
    }

    protected virtual void PublishNewLastMediaEvent(IFenterixEventAggregator eventAggregator, int patientKey, DateTime? newLastMediaDate)
    {
        // A null date is published as is when no media matched.
        LastMediaUpdateArgs args = new(patientKey, newLastMediaDate);
        eventAggregator.GetEvent<UpdateLastMediaEvent>().Publish(args);
    }

    protected virtual async Task PublishNewLastMediaEventAsync(IFenterixEventAggregator eventAggregator, int patientKey, DateTime? newLastMediaDate, CancellationToken cancellationToken)
    {
        LastMediaUpdateArgs args = new(patientKey, newLastMediaDate);
        await eventAggregator.GetEvent<UpdateLastMediaEvent>().PublishAsync(args, cancellationToken).ConfigureAwait(false);
    }
}
