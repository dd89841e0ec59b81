using System.Windows.Controls;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// Interaction logic for LanguageSettingsConfigView.xaml
    /// </summary>
    public partial class LanguageSettingsConfigView : UserControl, ILanguageSettingsConfigView
    {
        public LanguageSettingsConfigView()
        {
            InitializeComponent();
        }

        public ILanguageSettingsConfigViewModel ViewModel
        {
            get { return DataContext as ILanguageSettingsConfigViewModel; }
            set { DataContext = value; }
        }
    }
}
