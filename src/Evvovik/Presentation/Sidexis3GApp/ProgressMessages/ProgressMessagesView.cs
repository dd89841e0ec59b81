using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Evvovik.Presentation.Sidexis3GApp.Contracts.ProgressMessages;

namespace Evvovik.Presentation.Sidexis3GApp.ProgressMessages
{
    /// <summary>
    /// Lists the running progresses of the view model: each one's description and a bar of its progress value.
    /// </summary>
    public class ProgressMessagesView : UserControl, IProgressMessagesView
    {
        public ProgressMessagesView()
        {
            var row = new FrameworkElementFactory(typeof(StackPanel));
            var description = new FrameworkElementFactory(typeof(TextBlock));
            description.SetBinding(TextBlock.TextProperty, new Binding("Description"));
            row.AppendChild(description);
            var bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetBinding(ProgressBar.ValueProperty, new Binding("ProgressValue"));
            bar.SetValue(ProgressBar.MaximumProperty, 1.0);
            row.AppendChild(bar);

            var list = new ItemsControl { ItemTemplate = new DataTemplate { VisualTree = row } };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Progresses"));
            Content = list;
        }

        public IProgressMessagesViewModel ViewModel
        {
            get { return DataContext as IProgressMessagesViewModel; }
            set { DataContext = value; }
        }
    }
}
