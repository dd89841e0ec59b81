namespace Evvovik.Presentation.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Contract of the view model Sidexis3GAppViewModel, as the modules and views use it.
    /// </summary>
    public interface IProductLogoViewModel
    {
    }
}
