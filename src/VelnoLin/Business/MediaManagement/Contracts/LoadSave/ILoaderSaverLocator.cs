/*
 * Resolves volume loaders and savers, and general media loaders and savers, by a file type string.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.LoadSave
{
    public interface ILoaderSaverLocator
    {
        IVolumeLoader GetVolumeLoader(string fileType);
        IVolumeSaver GetVolumeSaver(string fileType);
        IMediaBaseModelLoader GetLoader(string fileType);
        IMediaBaseModelSaver GetSaver(string fileType);
    }
}
