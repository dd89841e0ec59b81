using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface IImportView : IView<IImportViewModel>
    {
    }
}
