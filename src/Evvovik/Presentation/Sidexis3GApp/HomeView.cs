using System.Windows.Controls;
using System.Windows.Data;
using Evvovik.Presentation.Sidexis3GApp.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// The home screen's view: the application's image from the home view model's model.
    /// </summary>
    public class HomeView : UserControl, IHomeView
    {
        public HomeView()
        {
            var image = new Image();
            image.SetBinding(Image.SourceProperty, new Binding("Model.ImageUri"));
            Content = image;
        }

        public IHomeViewModel ViewModel
        {
            get { return DataContext as IHomeViewModel; }
            set { DataContext = value; }
        }
    }
}
