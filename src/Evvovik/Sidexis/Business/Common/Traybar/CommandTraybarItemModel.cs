/*
 * Immutable traybar item that pairs a command and tooltip with either an icon bitmap or arbitrary
 * content, depending on which constructor is used.
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Business.Common.Traybar {

    public class CommandTraybarItemModel : ICommandTraybarItemModel {

        /// <summary>
        /// Leaves Content null, so the item shows only its icon.
        /// </summary>
        public CommandTraybarItemModel(ICommand command, BitmapSource icon, string tooltipText) {
            Command = command;
            Icon = icon;
            TooltipText = tooltipText;
        }

        /// <summary>
        /// Leaves Icon null; the content object is used instead.
        /// </summary>
        public CommandTraybarItemModel(ICommand command, object content, string tooltipText) {
            Content = content;
            Command = command;
            TooltipText = tooltipText;
        }

        /// <summary>
        /// Private setters mean the values cannot change after construction.
        /// </summary>
        public ICommand Command { get; private set; }

        public object Content { get; private set; }

        public BitmapSource Icon { get; private set; }

        public string TooltipText { get; private set; }
    }
}
