using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Provides a method to store volume data to the media storage domain.
    /// </summary>
    public interface IVolumeSaver
    {
        /// <summary>
        /// Key used by ILoaderSaverLocator.
        /// </summary>
        string SupportedFileType { get; }
        void Save(string virtualPath, IVolumeModel volumeModel);
    }
}
