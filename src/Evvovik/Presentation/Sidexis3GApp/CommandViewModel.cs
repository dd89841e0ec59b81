/*
 * Wraps one IFenterixCommand for binding. Command hands it on as a WPF ICommand, and Image turns
 * its ImageUri into a bitmap.
 */
using System.Windows.Media.Imaging;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Commands.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp
{
    public class CommandViewModel : ViewModelBase
    {
        private readonly IFenterixCommand _command;

        public CommandViewModel(IFenterixCommand command)
        {
            _command = command;
        }

        public System.Windows.Input.ICommand Command { get { return _command; } }

        public BitmapImage Image
        {
            get
            {
                // A null command gives no image instead of failing on ImageUri.
                if (_command == null)
                {
                    return null;
                }

                // Each read builds a new BitmapImage, so every binding refresh loads the source
                // again. UriSource is set between BeginInit and EndInit, where BitmapImage accepts
                // initialization settings.
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = _command.ImageUri;
                image.EndInit();

                return image;
            }
        }
    }
}
