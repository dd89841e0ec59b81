using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Contract of the home view of the application, as the business module creates it.
    /// </summary>
    public interface IHomeView : IView<IHomeViewModel>
    {
    }
}
