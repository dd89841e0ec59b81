using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    /// <summary>
    /// Provides a method to obtain volume data from the media storage domain.
    /// </summary>
    public interface IVolumeLoader
    {
        /// <summary>
        /// Key used by ILoaderSaverLocator.
        /// </summary>
        string SupportedFileType { get; }
        void Load(IVolumeModel volumeModel);
        /// <summary>
        /// Async load takes the stored record and can be cancelled, unlike the synchronous
        /// overload.
        /// </summary>
        Task LoadAsync(MediaBaseDto mediaBaseDto, IVolumeModel volumeModel, CancellationToken cancellationToken = default);
    }
}
