namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the view model CephLayoutViewModel, as the modules and views use it.
    /// </summary>
    public interface ICephLayoutViewModel : IImaging3DLayoutViewModel
    {
    }
}
