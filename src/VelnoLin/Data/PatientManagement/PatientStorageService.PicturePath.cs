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
    using VelnoLin.Data.PatientManagement.Contracts;
    using VelnoLin.Data.Services;
    using VelnoLin.Services.Notifications.Contract;
    using VelnoLin.Tools.Exceptions;

    /// <summary>
    /// Implementation for a service managing patient storage in the system.
    /// </summary>
    public partial class PatientStorageService : IPatientStorageService
    {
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
                // When the patient has no picture path of its own, the patient's default image path
                // in the media storage is taken and flagged true.
                return string.IsNullOrEmpty(patient.PicturePath)
                    ? (_virtualStorageLocationProvider.GetMediaVirtualStorageLocation(patient), true)
                    : (patient.PicturePath, false);
            }
            else
            {
                // Unlike deletion, a missing patient here is raised to the caller rather than
                // returned as an impediment.
                throw new FenterixElementNotFoundException(string.Format("The patient with Guid='{0}' was not found.", patientGuid));
            }
        }
    }
}
