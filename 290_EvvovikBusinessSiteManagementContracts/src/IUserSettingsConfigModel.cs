namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The settings page of the users: the model of its view.
    /// </summary>
    public interface IUserSettingsConfigModel
    {
    }
}
