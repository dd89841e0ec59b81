namespace Evvovik.Business.HomeScreen.Contracts
{
    /// <summary>
    /// The home screen with the open orders and the reminders: the model of the home screen view.
    /// </summary>
    public interface IHomeScreen
    {
    }
}
