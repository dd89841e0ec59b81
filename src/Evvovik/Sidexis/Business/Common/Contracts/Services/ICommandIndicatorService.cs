using System.Windows.Input;
using System.Windows.Media;

namespace Evvovik.Sidexis.Business.Common.Contracts.Services
{
    /// <summary>
    /// Shows icons in the indication bar when the registered commands run.
    /// </summary>
    public interface ICommandIndicatorService
    {
        /// <summary>
        /// Adds the ICommand-Parameter to the continue/teminate-Collection
        /// </summary>
        /// <param name="command">The Icommand-Object</param>
        /// <param name="icon">The Icon to set at the IndicationBar when the add-Icommand-Object is invoked</param>
        void AddCommandIndicator(ICommand command, ImageSource icon);
    }
}
