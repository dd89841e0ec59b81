/*
 * Gives IMediaStorageDataService synchronous Save and SavePreviewImage methods by handing the
 * async members, with their arguments, to AsyncExtensions.CallSynchronous.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions;
using System;
using System.IO;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    public static class IMediaStorageDataServiceSyncExtensions
    {
        public static MediaBaseDto Save(this IMediaStorageDataService mediaStorageDataService, IMediaStorageInfo mediaStorageInfo)
        {
            // The generic arguments list the parameter types followed by the result type, and
            // default is passed as the cancellation token argument.
            return
                AsyncExtensions.CallSynchronous<IMediaStorageInfo, MediaBaseDto>(
                    mediaStorageDataService.SaveAsync, mediaStorageInfo, default);
        }

        public static string SavePreviewImage(this IMediaStorageDataService mediaStorageDataService, Guid mediumGuid, Stream previewImageStream, Guid patientGuid = default)
        {
            return AsyncExtensions.CallSynchronous<Guid, Stream, Guid, string>(mediaStorageDataService.SavePreviewImageAsync, mediumGuid, previewImageStream, patientGuid, default);
        }
    }
}
