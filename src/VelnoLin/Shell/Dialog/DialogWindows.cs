using System.Linq;
using System.Windows;

namespace VelnoLin.Shell.Dialog
{
    /// <summary>
    /// The plain window that the shell's dialogs stand in: modal over the shell, sized to its content.
    /// </summary>
    internal static class DialogWindows
    {
        public static Window Create(string caption)
        {
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive) ?? Application.Current?.MainWindow;
            return new Window
            {
                Title = caption ?? string.Empty,
                Owner = owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            };
        }
    }
}
