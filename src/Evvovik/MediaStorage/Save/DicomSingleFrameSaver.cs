/*
 * Serializes a raster image model into a single-frame DICOM stream. The image's findings, if it
 * has any, go with the model into AcquisitionInfoToDicomConverter. When that yields a raster-image
 * header, the writer starts from it and only the patient, pixel-module and pixel data are
 * rewritten. Otherwise a standard module set is built from scratch. External metadata is saved
 * through the gateway after the stream is built, and any failure inside Save surfaces as
 * FenterixDecodeException.
 */
using System;
using System.IO;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.Save
{
    public class DicomSingleFrameSaver : IMediaBaseModelSaver
    {
        private readonly IFindingManager _findingManager;
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;


        public DicomSingleFrameSaver(IFindingManager findingManager, AcquisitionInfoGateway acquisitionInfoGateway)
        {
            _findingManager = findingManager;
            _acquisitionInfoGateway = acquisitionInfoGateway;
        }

        public string SupportedFileType
        {
            get
            {
                return "DICOM.SingleFrame";
            }
        }

        public Stream Save(IMediaBaseModel model)
        {
            try
            {
                var rasterImageModel = model.AssertType<IRasterImageModel>("Model must be a RasterImageModel");

                // Findings are queried only when the model reports having any; otherwise an empty
                // list is passed, so the converter gets a list in both cases.
                var findings = rasterImageModel.HasFinding ?
                    _findingManager.GetFindingsOfMedia(rasterImageModel).ToList() :
                    new System.Collections.Generic.List<IFindingModel>();

                var dicomRawInfo = AcquisitionInfoToDicomConverter.ConvertToDicomRawInfo(rasterImageModel, findings);

                MemoryStream newMemoryStream;
                
                // A null result or a header of any other type falls back to building standard
                // modules, so a stored header is reused only when it describes a raster image.
                if (dicomRawInfo != null && dicomRawInfo.HeaderType == DicomHeaderType.DHT_RASTERIMAGE)
                {
                    using (var dw = new DicomWriter(dicomRawInfo.DicomHeader))
                    {
                        dw.SetPatientModuleAttributes(rasterImageModel);
                        dw.SetImagePixelModuleAttributes(rasterImageModel);
                        dw.SetPixelData(rasterImageModel);

                        newMemoryStream = dw.SaveToStream();
                    }
                }
                else
                {
                    using (var dw = new DicomWriter())
                    {
                        dw.CreateStandardDicomModules(rasterImageModel);
                        dw.SetPixelData(rasterImageModel);

                        newMemoryStream = dw.SaveToStream();
                    }
                }

                // Runs only after the DICOM stream exists; if it throws, the stream is not
                // returned and the caller gets the wrapped exception instead.
                _acquisitionInfoGateway.SaveExternalMetadata(rasterImageModel);

                return newMemoryStream;
            }
            catch (Exception ex)
            {
                throw new FenterixDecodeException("Dicom element stream error", ex);
            }
        }
    }
}
