namespace Evvovik.Presentation.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Contract of the view ProductLogoView, as the modules and views use it.
    /// </summary>
    public interface IProductLogoView
    {
    }
}
