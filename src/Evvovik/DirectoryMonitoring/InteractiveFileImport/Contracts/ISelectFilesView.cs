using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface ISelectFilesView : IView<ISelectFilesViewModel>
    {
    }
}
