/*
 * Hosts an exposure view model as the data context and, on disposal, lets it go by clearing the
 * data context.
 */
using System;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Exposure.Client.ViewModels;

namespace Evvovik.Exposure.Client.Views
{
    /// <summary>
    /// Interaction logic for ExposureView.xaml
    /// </summary>
    public partial class ExposureView : IPreferredSettings, IDisposable
    {
        public ExposureView(ExposureViewModel exposureViewModel)
        {
            DataContext = exposureViewModel;
            InitializeComponent();
        }

        public string PreferredCategory() => "UiWorkspaceSelect_Exposure";

        public void Dispose()
        {
            // Clearing the data context detaches the bindings that rely on it from the view model.
            DataContext = null;
        }
    }
}
