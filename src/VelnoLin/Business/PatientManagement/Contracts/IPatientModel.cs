/*
 * Read side of a patient that is identifiable and comparable for equality, exposing gender,
 * birthplace and doctor id and loading the doctor, image and media state on request.
 */
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public partial interface IPatientModel : IIdentifyable, IEquatable<IPatientModel>
    {
        Sex Gender { get; }

        string BirthPlace { get; }

        /// <summary>
        /// The id is nullable; TryGetAttendingDoctor and its async twin return the full user model.
        /// </summary>
        int? AttendingDoctorId { get; }

        IUserModel TryGetAttendingDoctor();

        Task<IUserModel> TryGetAttendingDoctorAsync(CancellationToken cancellationToken = default);

        MemoryStream TryGetPatientImage();

        Task<MemoryStream> TryGetPatientImageAsync(CancellationToken cancellationToken = default);

        Task<bool> GetHasDisplayableMediaAsync(bool includeDeleted = false, CancellationToken cancellationToken = default);
        bool GetHasDisplayableMedia(bool includeDeleted = false);
    }
}
