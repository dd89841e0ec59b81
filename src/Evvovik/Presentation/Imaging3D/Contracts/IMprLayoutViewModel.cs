namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// Contract of the view model MprLayoutViewModel, as the modules and views use it.
    /// </summary>
    public interface IMprLayoutViewModel : IImaging3DLayoutViewModel
    {
    }
}
