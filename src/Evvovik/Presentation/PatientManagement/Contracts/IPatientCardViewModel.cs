/*
 * Contract for a patient card view model over the patient management model. It exposes patient
 * details as display strings plus the patient and last images. Its methods target a patient, show
 * media, reset a session lock, and ask whether switching or registering a patient is allowed.
 */
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IPatientCardViewModel : IViewModel<IPatientManagementModel>
    {
        /// <summary>
        /// This is the only settable member here, so callers can replace the last image directly.
        /// </summary>
        ImageSource LastImage { get; set; }

        ImageSource PatientImage { get; }

        string Birthday { get; }

        string Birthplace { get; }

        string InternalCardId { get; }

        string ExternalCardId { get; }

        string FirstName { get; }

        string LastName { get; }

        /// <summary>
        /// Nullable, so a card can hold no gender.
        /// </summary>
        Sex? Gender { get; }

        void SetTargetPatient(IPatientModel patient);

        void ShowMedia(IMediaSummaryContainer media);

        void ResetRestoreSessionLock();

        bool CanSwitchPatient();

        bool CanRegisterPatient();
    }
}
