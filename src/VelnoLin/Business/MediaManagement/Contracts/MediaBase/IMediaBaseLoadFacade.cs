namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// This interface abstracts the model loading mechanisms; offered by the media base.
    /// </summary>
    public interface IMediaBaseLoadFacade
    {
        /// <summary>
        /// Raster images can prefer raw data on import, while volumes take no such choice.
        /// </summary>
        void Load(IRasterImageModel rasterImageModel, bool preferRawForImports);
        void Load(IVolumeModel volumeModel);
    }
}
