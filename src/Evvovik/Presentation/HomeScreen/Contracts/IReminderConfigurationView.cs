using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// Contract of the view ReminderConfigurationView, as the modules and views use it.
    /// </summary>
    public interface IReminderConfigurationView : IView<IReminderConfigurationViewModel>
    {
    }
}
