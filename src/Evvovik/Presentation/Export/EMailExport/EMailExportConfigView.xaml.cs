/*
 * Code-behind for a WPF user control that keeps its view model in DataContext, so the XAML
 * bindings resolve against whatever object the ViewModel setter stores.
 */
using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    public partial class EMailExportConfigView : UserControl, IEMailExportConfigView
    {
        public EMailExportConfigView()
        {
            InitializeComponent();
        }

        public IEMailExportConfigViewModel ViewModel
        {
            get
            {
                // The as cast yields null when DataContext is unset or holds some other type.
                return DataContext as IEMailExportConfigViewModel;
            }
            set
            {
                Assertion.NotNull(value, () => value);
                DataContext = value;
            }
        }
    }
}
