using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Exposure.Client.ViewModels;

namespace Evvovik.Exposure.Client.Views
{
    // No IDisposalable must be implemented to prevent changes in the datacontext (viewmodel)
    public partial class DeviceView : IPreferredSettings
    {
        public DeviceView(ProgramViewModel programViewModel)
        {
            // This view binds to the ProgramViewModel, not a device-specific view model.
            DataContext = programViewModel;
            InitializeComponent();
        }
        public string PreferredCategory() => "UiWorkspaceSelect_Exposure";
    }
}
