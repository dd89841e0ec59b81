using VelnoLin.Presentation.Common.Contracts;
namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the view Imaging3DWorkspaceView, as the modules and views use it.
    /// </summary>
    public interface IImaging3DWorkspaceView : IView<IImaging3DWorkspaceViewModel>
    {
    }
}
