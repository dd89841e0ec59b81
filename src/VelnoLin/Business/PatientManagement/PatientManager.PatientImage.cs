using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.PatientManagement
{
    public sealed partial class PatientManager : IPatientManager
    {

        #region FenterixConcreteBusiness Members
        public async Task SavePatientImageAsync(Guid patientGuid, MemoryStream patientImage, CancellationToken cancellationToken = default)
        {
            // Notifications are held back only while storing. The changed event below is published
            // after this scope ends, so subscribers see it once the save has finished.
            using (new NotificationScope(NotificationScopeSelection.All, Array.Empty<Type>()))
            {
                // Create a copy of the patientImage MemoryStream which only contains the image data
                MemoryStream patientImageCopy = null;
                try
                {
                    // The buffer segment limits the view to the written bytes, not the spare
                    // capacity. The new stream wraps the same array without copying it when the buffer
                    // is exposed, else a copy of the bytes; it starts at position 0 whatever the
                    // caller's position is, and is not writable. Null or Stream.Null passes null to storage.
                    patientImageCopy = patientImage != null && patientImage != Stream.Null
                        ? (patientImage.TryGetBuffer(out ArraySegment<byte> segment)
                            ? new MemoryStream(segment.Array, segment.Offset, segment.Count, false)
                            : new MemoryStream(patientImage.ToArray(), false))
                        : null;

                    await _patientStorageService.SavePatientImageAsync(patientGuid, patientImageCopy, cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    // Overkill, but this way we make sure the copy is disposed of only and exactly when returning from this method
                    patientImageCopy?.Dispose();
                }
            }

            // Publish PatientImageChangedEvent for registered objects to update
            await _eventAggregator.GetEvent<PatientImageChangedEvent>().PublishAsync(new PatientImageChangedEventArgs(patientGuid, SelectiveEventTrigger.Manual), CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<MemoryStream> TryGetPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken = default)
        {
            using (Stream patientImage = await _patientStorageService.TryLoadPatientImageAsync(patientGuid, cancellationToken).ConfigureAwait(false))
            {
                // A null stream means no photo is stored for this patient.
                if (patientImage is null)
                    return null;

                // Create a copy of the loaded Stream as MemoryStream
                var patientImageCopy = new MemoryStream();
                // The returned stream is left positioned at its end, and the caller owns and
                // disposes it. The loaded stream is disposed here.
                await patientImage.CopyToAsync(patientImageCopy).ConfigureAwait(false);

                return patientImageCopy;
            }
        }

        #endregion
    }
}
