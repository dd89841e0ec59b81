using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// Contract of the view model of the reminder settings page, over the reminder configuration.
    /// </summary>
    public interface IReminderConfigurationViewModel : IViewModel<IReminderConfigurationModel>
    {
    }
}
