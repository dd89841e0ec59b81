namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The settings page of the user's interface language: the model of its view.
    /// </summary>
    public interface ILanguageSettingsConfigModel
    {
    }
}
