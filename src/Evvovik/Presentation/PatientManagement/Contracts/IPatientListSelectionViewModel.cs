/*
 * Contract for the patient list view model. It combines a doctor filter, search text and command,
 * patient card data and the list model. Its methods continue or stop searching and re-raise
 * patient property changes.
 */
using System.Collections.Generic;
using System.Windows.Input;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IPatientListSelectionViewModel : IViewModel<IPatientManagementModel>
    {
        IUserModel AttendingDoctorModel { get; set; }

        IList<IUserModel> DoctorModelList { get; }

        ICommand SearchCommand { get; set; }

        string SearchText { get; set; }

        IPatientCardViewModel PatientCardData { get; }

        IPatientListModel PatientListModel { get; }

        void DoNextSearchAction();

        void StopSearchAction();

        void PropagatePatientsPropertyChanged();
    }
}
