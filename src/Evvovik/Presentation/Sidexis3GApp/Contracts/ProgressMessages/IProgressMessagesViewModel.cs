using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.ProgressMessages
{
    /// <summary>
    /// Contract of the view model of the running progresses, over the progress messages model.
    /// </summary>
    public interface IProgressMessagesViewModel : IViewModel<IProgressMessagesModel>
    {
    }
}
