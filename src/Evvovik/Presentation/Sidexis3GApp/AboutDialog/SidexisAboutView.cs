using System.Windows.Controls;
using System.Windows.Data;

namespace Evvovik.Presentation.Sidexis3GApp.AboutDialog
{
    /// <summary>
    /// The about dialog's content: product, version, build date, copyright, company and licence of the
    /// <see cref="SidexisAboutViewModel"/>, one line each.
    /// </summary>
    public class SidexisAboutView : UserControl
    {
        public SidexisAboutView()
        {
            var lines = new StackPanel();
            foreach (var path in new[] { "Product", "Version", "BuildDate", "Description", "Copyright", "Company", "ProductTypeName", "LicenseInfo", "AdditionalSupportLink" })
            {
                var line = new TextBlock();
                line.SetBinding(TextBlock.TextProperty, new Binding(path));
                lines.Children.Add(line);
            }
            Content = lines;
        }

        public SidexisAboutViewModel ViewModel
        {
            get { return DataContext as SidexisAboutViewModel; }
            set { DataContext = value; }
        }
    }
}
