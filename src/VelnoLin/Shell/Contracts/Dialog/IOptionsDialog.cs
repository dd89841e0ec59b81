// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// The window of an options dialog: its view model's question with one button per option; it returns once an
    /// option is chosen, the time is up or it is closed.
    /// </summary>
    public interface IOptionsDialog
    {
        void ShowDialog(IOptionsDialogViewModel viewModel);
    }
}
