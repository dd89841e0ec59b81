/*
 * Loads a media's binary data into its model by picking a loader through the file format class and
 * then calling it in the way the model's kind needs. LoadDynamic chooses the path: volumes get the
 * model only, and their loader reads the data itself. Raster images get their chunk copied into
 * memory together with the caller's raw-import preference. Every other media is read from the
 * record's file path and gunzipped first when the path ends in "bin.gz". It always gets a memory
 * stream and asks the loader to prefer raw data.
 */
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.IO;
using Evvovik.Quatato.Utilities;
using System;
using System.IO;
using System.IO.Compression;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    public class MediaBaseLoadFacade : IMediaBaseLoadFacade
    {
       
        readonly ILoaderSaverLocator _loaderSaverLocator;
        readonly IChunkService _chunkService;

        public MediaBaseLoadFacade(ILoaderSaverLocator loaderSaverLocator, IChunkService chunkService)
        {
            _loaderSaverLocator = loaderSaverLocator;
            _chunkService = chunkService;
        }

        /// <summary>
        /// The order of the type tests decides the path, so a model that implements both interfaces
        /// is loaded as a volume. Only models that match neither interface reach the generic path.
        /// </summary>
        internal void LoadDynamic(MediaBaseModel mbm)
        {
            var volumeModel = mbm as IVolumeModel;
            if (volumeModel != null)
            {
                Load(volumeModel);
                return;
            }

            var rasterImageModel = mbm as IRasterImageModel;
            if (rasterImageModel != null)
            {
                Load(rasterImageModel, true);
                return;
            }
            Load(mbm);
        }

        public void Load(IVolumeModel volumeModel)
        {
            var fileFormatClass = MediaBaseModel.GetFileFormatClass(volumeModel);
            // The volume loader comes from a separate locator method and gets no stream, so the
            // chunk service is not used on this path.
            var volumeLoader = _loaderSaverLocator.GetVolumeLoader(fileFormatClass);
            volumeLoader.Load(volumeModel);
        }

        public void Load(IRasterImageModel rasterImageModel, bool preferRawForImports)
        {
            var fileFormatClass = MediaBaseModel.GetFileFormatClass(rasterImageModel);
            var loader = _loaderSaverLocator.GetLoader(fileFormatClass);

            // The whole chunk is copied into memory before the loader sees it.
            var stream = _chunkService.Load(rasterImageModel.FilePath).ToMemoryStream();
            loader.Load(stream, rasterImageModel, preferRawForImports);
        }

        internal void Load(MediaBaseModel mbm)
        {
            var fileFormatClass = MediaBaseModel.GetFileFormatClass(mbm);
            var loader = _loaderSaverLocator.GetLoader(fileFormatClass);

            var stream = _chunkService.Load(mbm.MediaBase.FilePath);
            MemoryStream memoryStream;
            // Only a path with this exact suffix is decompressed. Any other path, including other
            // ".gz" names, is handed to the loader as stored.
            if (mbm.MediaBase.FilePath.EndsWith("bin.gz"))
            {
                // The decompressed bytes are copied out before the GZipStream is disposed, and
                // that disposal also closes the chunk stream beneath it.
                using (var gzip = new GZipStream(stream, CompressionMode.Decompress))
                {
                    memoryStream = gzip.ToMemoryStream();
                }
            }
            else
            {
                memoryStream = stream.ToMemoryStream();
            }
            loader.Load(memoryStream, mbm, true);
        }

    }
}
