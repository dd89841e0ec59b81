using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the view model Imaging3DWorkspaceViewModel, as the modules and views use it.
    /// </summary>
    public interface IImaging3DWorkspaceViewModel : IViewModel<IImaging3DWorkspace>, System.IDisposable
    {
    }
}
