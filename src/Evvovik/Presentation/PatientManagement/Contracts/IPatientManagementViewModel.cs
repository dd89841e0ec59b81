/*
 * Contract for the top-level patient management view model. It composes the list and editor view
 * models and holds a settable WPF ListView.
 */
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IPatientManagementViewModel : IViewModel<IPatientManagementModel>
    {
        IPatientListSelectionViewModel PatientListViewModel { get; }

        IPatientEditorViewModel PatientEditViewModel { get; }

        ListView PatientListView { get; set; }

        /// <summary>
        /// Paired with UnregisterEventHandlers below.
        /// </summary>
        void RegisterEventHandlers();

        void UnregisterEventHandlers();
    }
}
