using System.Windows;
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.UserInput;

namespace Evvovik.Presentation.Sidexis3GApp.ProgressMessages
{
    /// <summary>
    /// The overlay the user input controller lays over the shell while a long operation runs: a running bar.
    /// </summary>
    public class ProgressOverlayView : UserControl, IProgressOverlayView
    {
        public ProgressOverlayView()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            Content = new ProgressBar { IsIndeterminate = true, Width = 200, Height = 12 };
        }
    }
}
