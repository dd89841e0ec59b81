using System;
using System.Windows.Controls;
using System.Windows.Data;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Configuration;

namespace Evvovik.Presentation.Sidexis3GApp.Settings
{
    /// <summary>
    /// The presentation settings page: the ceph projection type to choose, and the view model's error and info lines.
    /// </summary>
    public class PresentationSettingsConfigView : UserControl, IPresentationSettingsConfigView
    {
        public PresentationSettingsConfigView()
        {
            var projection = new ComboBox { ItemsSource = Enum.GetValues(typeof(CephProjectionType)) };
            projection.SetBinding(ComboBox.SelectedItemProperty, new Binding("CephProjectionType"));
            var error = new TextBlock();
            error.SetBinding(TextBlock.TextProperty, new Binding("GlobalErrorString"));
            var info = new TextBlock();
            info.SetBinding(TextBlock.TextProperty, new Binding("GlobalInfoString"));
            var page = new StackPanel();
            page.Children.Add(projection);
            page.Children.Add(error);
            page.Children.Add(info);
            Content = page;
        }

        public IPresentationSettingsConfigViewModel ViewModel
        {
            get { return DataContext as IPresentationSettingsConfigViewModel; }
            set { DataContext = value; }
        }
    }
}
