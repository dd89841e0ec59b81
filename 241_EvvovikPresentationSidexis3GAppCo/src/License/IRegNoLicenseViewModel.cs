namespace Evvovik.Presentation.Sidexis3GApp.Contracts.License
{
    /// <summary>
    /// Contract of the view model of the registration number licence view, as the view uses it.
    /// </summary>
    public interface IRegNoLicenseViewModel
    {
    }
}
