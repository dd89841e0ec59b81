/*
 * Command widget view model that also reports a read-only checked state.
 */
namespace VelnoLin.Shell.Widgets.Contracts.ButtonWidget
{
    public interface IToggleCommandWidgetViewModel : ICommandWidgetViewModel
    {
        bool IsChecked { get; }
    }
}
