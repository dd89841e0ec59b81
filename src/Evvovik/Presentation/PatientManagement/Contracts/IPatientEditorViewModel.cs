/*
 * Contract for the patient editor view model over the patient management model. It exposes the
 * edited patient fields and the attending doctor as read-only properties.
 */
using System;
using System.Windows;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IPatientEditorViewModel : IViewModel<IPatientManagementModel>
    {
        string LastName { get; }

        string FirstName { get; }

        string ExternalPatientId { get; }

        string InternalCardId { get; }

        /// <summary>
        /// Nullable, so the editor can hold no birth date.
        /// </summary>
        DateTime? BirthDate { get; }

        string Birthplace { get; }

        Sex Sex { get; }

        string InsuranceNumber { get; }

        IUserModel AttendingDoctorModel { get; }

        /// <summary>
        /// This is the only writable member, so callers can toggle birth-date editing.
        /// </summary>
        bool IsEditingBirthDate { get; set; }
    }
}
