using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.ProgressMessages
{
    /// <summary>
    /// Contract of the view of the running progresses, as the business module creates it.
    /// </summary>
    public interface IProgressMessagesView : IView<IProgressMessagesViewModel>
    {
    }
}
