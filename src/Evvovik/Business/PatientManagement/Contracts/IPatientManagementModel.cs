/*
 * Defines the state and commands behind a patient management screen: a patient list, a selected
 * patient, a patient under edit with its edit state, and commands for creating, deleting,
 * undeleting, editing, registering and opening later phases.
 */
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Business.PatientManagement.Contracts
{
    public interface IPatientManagementModel : INotifyPropertyChanged
    {
        IFenterixUICommand NewPatientCommand { get; }
        IFenterixUICommand DeletePatientCommand { get; }
        IFenterixUICommand UndeletePatientCommand { get; }
        /// <summary>
        /// The only settable member; the other patient properties, the commands and the edit state
        /// are read-only.
        /// </summary>
        IPatientModel SelectedPatient { get; set; }
        IFenterixUICommand EditPatientCommand { get; }
        IPatientModel EditPatient { get; }
        IFenterixUICommand RegisterAndShowTimelineCommand { get; }
        IFenterixUICommand OpenMediaSelectionPhaseCommand { get; }
        IPatientModel CurrentPatient { get; }
        bool IsInEditState { get; }
        /// <summary>
        /// The patient list of the selection screen: its search, doctor filter and selected item.
        /// </summary>
        VelnoLin.Presentation.PatientManagement.Contracts.IPatientListModel PatientListModel { get; }
        IFenterixUICommand OpenAcquisitionPhaseCommand { get; }
        IFenterixUICommand RegisterAndGotoNextStepCommand { get; }
        void SavePatient();
        void CancelPatientEdit();
    }
}
