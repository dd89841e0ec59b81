using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Business.Common.Contracts.Traybar
{
    /// <summary>
    /// A command traybar is any traybar item with a command trigger e.g. item is a traybar button
    /// </summary>
    public interface ICommandTraybarItemModel
    {
        /// <summary>
        /// The command is triggered when the tray item is activated.
        /// </summary>
        ICommand Command { get; }
        BitmapSource Icon { get; }
        string TooltipText { get; }
        /// <summary>
        /// Content shown alongside the icon.
        /// </summary>
        object Content { get; }
    }
}
