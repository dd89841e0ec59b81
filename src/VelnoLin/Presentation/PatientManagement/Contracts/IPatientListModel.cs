using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Virtualization;

namespace VelnoLin.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// The patients that match the search text, the search fields and the attending doctor, as a
    /// virtual list of rows, with the row the user selected.
    /// </summary>
    public interface IPatientListModel
    {
        /// <summary>
        /// Raised after SelectedItem changed.
        /// </summary>
        event EventHandler SelectedItemChanged;

        IPatientListPresentationItem SelectedItem { get; set; }

        VirtualReadonlyCollection<IPatientListPresentationItem, IPatientModel> VirtualPatientList { get; }

        IPatientSearch Search { get; }

        string SearchText { get; set; }

        /// <summary>
        /// The fields the search text is looked for in; null for the default fields.
        /// </summary>
        IList<string> SearchFields { get; set; }

        /// <summary>
        /// Key of the attending doctor whose patients are listed; 0 for all.
        /// </summary>
        long AttendingDoctorId { get; set; }

        IUserModel AttendingDoctorModel { get; set; }

        ObservableCollection<IUserModel> DoctorModelList { get; }

        /// <summary>
        /// Reloads the list with the current search.
        /// </summary>
        void UpdateData();
    }
}
