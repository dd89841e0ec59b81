/*
 * Picks the loader or saver for a file type, for general media models and for volumes, from four
 * collections passed to the constructor. Each lookup returns the first entry whose
 * SupportedFileType equals the given string exactly and case-sensitively, or null when none
 * matches.
 */
using System.Collections.Generic;
using System.Linq;

using VelnoLin.Business.MediaManagement.Contracts.LoadSave;

namespace Evvovik.MediaStorage
{
    public class LoaderSaverLocator : ILoaderSaverLocator
    {
        private readonly IEnumerable<IMediaBaseModelSaver> _savers;
        private readonly IEnumerable<IMediaBaseModelLoader> _loaders;
        private readonly IEnumerable<IVolumeLoader> _volumeLoaders;
        private readonly IEnumerable<IVolumeSaver> _volumeSavers;

        /// <summary>
        /// The sequences are stored as they are given and enumerated again on every lookup, so a
        /// lazy sequence is re-evaluated each time.
        /// </summary>
        public LoaderSaverLocator(
            IEnumerable<IMediaBaseModelSaver> savers,
            IEnumerable<IMediaBaseModelLoader> loaders,
            IEnumerable<IVolumeLoader> volumeLoaders,
            IEnumerable<IVolumeSaver> volumeSavers)
        {
            _volumeSavers = volumeSavers;
            _loaders = loaders;
            _volumeLoaders = volumeLoaders;
            _savers = savers;
        }

        public IVolumeLoader GetVolumeLoader(string fileType)
        {
            // If several entries support the same file type, the one that comes first in the
            // sequence wins.
            return _volumeLoaders.FirstOrDefault(i => i.SupportedFileType == fileType);
        }

        public IVolumeSaver GetVolumeSaver(string fileType)
        {
            return _volumeSavers.FirstOrDefault(i => i.SupportedFileType == fileType);
        }

        public IMediaBaseModelLoader GetLoader(string fileType)
        {
            return _loaders.FirstOrDefault(i => i.SupportedFileType == fileType);
        }

        public IMediaBaseModelSaver GetSaver(string fileType)
        {
            return _savers.FirstOrDefault(i => i.SupportedFileType == fileType);
        }
    }
}
