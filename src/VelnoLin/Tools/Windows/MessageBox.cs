using System.Windows;

namespace VelnoLin.Tools.Windows;

/// <summary>
/// The program's own message boxes, shown where no shell dialog can be (e.g. an unhandled exception at start).
/// </summary>
public static class MessageBox
{
    /// <summary>
    /// Shows an error message with an OK button under the given caption.
    /// </summary>
    public static void ShowErrorMessage(string message, string? caption)
    {
        System.Windows.MessageBox.Show(message, caption ?? string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
    }
}
