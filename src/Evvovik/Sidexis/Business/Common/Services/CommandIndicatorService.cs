/*
 * Implements the command indicator contract with an AddCommandIndicator that takes a command and
 * an icon and performs no action.
 */
using System.Windows.Input;
using System.Windows.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Services;

namespace Evvovik.Sidexis.Business.Common.Services
{
    public class CommandIndicatorService : ICommandIndicatorService
    {
        public void AddCommandIndicator(ICommand command, ImageSource icon)
        {

        }
    }

}
