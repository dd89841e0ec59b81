/*
 * Writes volume models as multi-frame DICOM. The stream-returning Save builds a DICOM header from
 * the volume's acquisition info and uses the header type to decide how much of it to keep. It then
 * adds patient and pixel data and records external metadata through the gateway, while the
 * path-based Save stores that stream as bytes through the chunk service.
 */
using System;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.Save
{
    public class DicomMultiFrameSaver : IMediaBaseModelSaver, IVolumeSaver
    {
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;
        private readonly IChunkService _chunkService;

        public DicomMultiFrameSaver(AcquisitionInfoGateway acquisitionInfoGateway, IChunkService chunkService)
        {
            _acquisitionInfoGateway = acquisitionInfoGateway;
            _chunkService = chunkService;
        }

        /// <summary>
        /// As the volume saver of its file type, the DICOM stream of the volume is stored at the medium's virtual path
        /// through the chunk service, as the medium's other binary data is.
        /// </summary>
        public void Save(string virtualPath, IVolumeModel volumeModel)
        {
            // The DICOM stream is buffered fully in memory, since the chunk service takes a byte
            // array.
            using (var stream = Save(volumeModel))
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                _chunkService.Save(virtualPath, memoryStream.ToArray());
            }
        }
        public string SupportedFileType
        {
            get {  return "DICOM.MultiFrame"; }
        }

        public Stream Save(IMediaBaseModel model)
        {
            Stream stream;
            try
            {
                // Any failure in this block, including the type check and the metadata save,
                // surfaces as a FenterixDecodeException wrapping the original.
                var volumeModel = model.AssertType<IVolumeModel>("Model must be volume");
                var acquisitionRawInfo = volumeModel.ConvertToDicomRawInfo();
                // A full volume header is reused as it is, and only patient attributes and pixel
                // data are added. Any header that ConvertToDicomRawInfo builds from non-DICOM raw
                // info is DHT_VOLUME, so it lands here.
                if (acquisitionRawInfo != null && acquisitionRawInfo.HeaderType == DicomHeaderType.DHT_VOLUME)
                {
                    using (var dw = new DicomWriter(acquisitionRawInfo.DicomHeader))
                    {
                        DicomModuleWriterGeneral.SetPatientModuleAttributes(dw, volumeModel);
                        DicomModuleWriterVolume.SetPixelData(dw, volumeModel);
                        stream = dw.SaveToStream();
                    }
                }
                else if (acquisitionRawInfo != null && acquisitionRawInfo.HeaderType == DicomHeaderType.DHT_REPRESENTSVOLUME)
                {
                    // For a header that only represents a volume, just its private tags are kept
                    // and all standard modules are regenerated from the model.
                    using (var xdr = new DicomReader(new MemoryStream(acquisitionRawInfo.DicomHeader)))
                    {
                        using (var dw = new DicomWriter(xdr.GetPrivateTagsBuffer()))
                        {
                            DicomModuleWriterVolume.CreateStandardDicomModules(dw, volumeModel, null);
                            DicomModuleWriterVolume.SetPixelData(dw, volumeModel);
                            stream = dw.SaveToStream();
                        }
                    }
                }
                else
                {
                    // Any other header type is ignored and the file is built from the model alone.
                    using (var dw = new DicomWriter())
                    {
                        DicomModuleWriterVolume.CreateStandardDicomModules(dw, volumeModel, null);
                        DicomModuleWriterVolume.SetPixelData(dw, volumeModel);
                        stream = dw.SaveToStream();
                    }
                }

                // Runs only after the stream was built, so no metadata is stored when encoding
                // fails.
                _acquisitionInfoGateway.SaveExternalMetadata(volumeModel);
            }
            catch (Exception e)
            {
                throw new FenterixDecodeException("Dicom element stream error", e);
            }
            return stream;
        }
    }
}
