/*
 * Declares the diagnosis view model that FindingViewModel and TextSnippetPanelViewModel call back
 * into: they read the selected finding and selected doctor from it, and ask it to save view state
 * for a finding or commit the current item.
 */
using System.ComponentModel;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Diagnosis.Contracts
{
    /// <summary>
    /// Ths model interface for the diagnosis module views
    /// </summary>
    public interface IDiagnosisViewModel : IViewModel<IDiagnosisModel>, INotifyPropertyChanged
    {
        FindingViewModel SelectedItem { get; }

        VelnoLin.Business.UserManagement.Contracts.IUserModel SelectedDoctor { get; }

        void RestoreViewStateFromSelectedModel();

        void TrySaveViewState(IFindingModel findingModel);

        void CommitCurrentItem();
    }
}
