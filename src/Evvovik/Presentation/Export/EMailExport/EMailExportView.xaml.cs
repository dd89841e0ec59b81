/*
 * Code-behind for a WPF user control that keeps its view model in DataContext, so its XAML
 * bindings resolve against it, and that also reports a fixed category string through
 * IPreferredSettings.
 */
using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    public partial class EMailExportView : UserControl, IEMailExportView, IPreferredSettings
    {
        public EMailExportView()
        {
            InitializeComponent();
        }

        #region IEMailExportView-Member
        public IEMailExportViewModel ViewModel
        {
            get
            {
                // Yields null when DataContext is unset or of another type.
                return DataContext as IEMailExportViewModel;
            }
            set
            {
                Assertion.NotNull(value, () => value);
                DataContext = value;
            }
        }
        public string PreferredCategory()
        {
            // The same constant key is returned on every call.
            return "UiWorkspaceSelect_Output";
        }
        #endregion
    }
}
