namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    /// <summary>
    /// A raster image slot of a layout; it has the view settings of IView and nothing more.
    /// </summary>
    public interface IRasterImage : IView
    {
    }
}
