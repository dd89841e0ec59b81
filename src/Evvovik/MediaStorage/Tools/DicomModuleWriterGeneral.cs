/*
 * Fills a DicomWriter with the general DICOM modules derived from a media model: SOP class and
 * instance UIDs, then patient, general study and general series attributes.
 * CreateGeneralDicomModules drives that sequence, and SetPatientModuleAttributes can also be
 * called alone. Study, series and SOP instance UIDs all come from the same StudyInstanceUid
 * helper. They therefore share a prefix of fixed root, sub-domain, patient key and day count since
 * a fixed epoch, and series and instances nest under their study. The classification selects
 * entries from the SOP class and modality tables, while the descriptor category selects the series
 * number and the volume-only tags.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Types;

namespace Evvovik.MediaStorage.Tools
{
    internal static class DicomModuleWriterGeneral
    {
        /// <summary>
        /// SOP class UIDs written to (0008,0016); GetDicomSopClassForForMediaClassification decides
        /// which classifications use which.
        /// </summary>
        private const string DigitalXRayImageStorageForPresentation = "1.2.840.10008.5.1.4.1.1.1.1";
        private const string DigitalIntraOralXRayImageStorageForPresentation = "1.2.840.10008.5.1.4.1.1.1.3";
        private const string XRay3DCraniofacialImageStorage = "1.2.840.10008.5.1.4.1.1.13.1.2";
        private const string VLPhotographicImageStorage = "1.2.840.10008.5.1.4.1.1.77.1.4";

        public static void CreateGeneralDicomModules(this DicomWriter dicomWriter,
            IMediaBaseModel mediaBaseModel)
        {
            // An unknown or unmapped classification yields an empty SOP class string, which is
            // still written.
            var dicomSopClass = GetDicomSopClassForForMediaClassification(mediaBaseModel.MediaDescriptor.Classification);

            dicomWriter.SetStringValue(0x08, 0x0016, dicomSopClass); // SOP Class UID

            // Example: patient key 42 and creation ten days after the epoch give study UID
            // 1.3.6.1.4.1.25790.1.2.42.10, and model Id 7 then makes SOP instance UID ...42.10.7.
            // Two models of one patient created on the same day differ only by Id.
            var sopInstanceId = StudyInstanceUid(mediaBaseModel) + "." + mediaBaseModel.Id;
            dicomWriter.SetStringValue(0x08, 0x0018, sopInstanceId); // SOPInstance UID

            // The instance number repeats the model Id, which is the same value that ends the SOP
            // instance UID.
            dicomWriter.DicomImaging.InstanceNumber = mediaBaseModel.Id.ToString();

            // The patient step does nothing when the model has no patient; the study and series
            // UIDs then use '0' in place of the patient key.
            dicomWriter.SetPatientModuleAttributes(mediaBaseModel);
            dicomWriter.SetGeneralStudyModuleAttributes(mediaBaseModel);
            dicomWriter.SetGeneralSeriesModuleAttributes(mediaBaseModel);

            // Inserted with no items; nothing in this class fills it.
            dicomWriter.InsertEmptyTag(0x40, 0x0555); // Acquisition Context Sequence
        }

        /// <summary>
        /// Copies patient identity into the patient module. It returns without touching the writer
        /// when the root node has no patient. The name uses the DICOM '^' component separator, so
        /// last name A and first name B give 'A^B'.
        /// </summary>
        public static void SetPatientModuleAttributes(this DicomWriter dicomWriter,
            IMediaBaseModel model)
        {
            var patient = model.RootNode.Patient;
            if (patient == null) 
                return;
            dicomWriter.DicomPatient.PatientsName = patient.LastName + "^" + patient.FirstName;
            // Patient ID prefers the external ID, then the internal card ID, then empty; the card
            // ID is also stored separately as the other patient ID.
            dicomWriter.DicomPatient.PatientID = patient.ExternalPatientId ?? patient.InternalCardId ?? String.Empty;
            dicomWriter.DicomPatient.PatientsBirthDate = patient.BirthDate;
            dicomWriter.DicomPatient.PatientsBirthTime = patient.BirthDate;
            dicomWriter.DicomPatient.PatientsSex = patient.Sex;
            dicomWriter.DicomPatient.OtherPatientIDs = patient.InternalCardId ?? string.Empty;
        }

        private static void SetGeneralStudyModuleAttributes(this DicomWriter dicomWriter,
            IMediaBaseModel model)
        {
            dicomWriter.DicomStudy.StudyInstanceUID = StudyInstanceUid(model);
            // Study ID is the whole number of days from the epoch to creation, the same number
            // that ends the study UID; creation ten days after the epoch gives '10'.
            dicomWriter.DicomStudy.StudyID = (model.CreationTimeStamp - new DateTime(1900, 1, 1)).Days.ToString();
            dicomWriter.DicomMediaInfo.StudyDate = model.CreationTimeStamp;
            dicomWriter.DicomMediaInfo.StudyTime = model.CreationTimeStamp;
            // Null-conditional access gives empty when there is no patient or no attending doctor.
            // The accession number is always written empty.
            dicomWriter.DicomMediaInfo.ReferringPhysiciansName =
                (model.RootNode.Patient?.AttendingDoctorModel?.FullName) ?? string.Empty;
            dicomWriter.DicomMediaInfo.AccessionNumber = string.Empty;
        }

        /// <summary>
        /// Modality (0008,0060) comes from the classification table, while series UID (0020,000E)
        /// and series number (0020,0011) come from the descriptor. Volumes then get position and
        /// reference tags, and other raster images may get a presentation intent.
        /// </summary>
        private static  void SetGeneralSeriesModuleAttributes(this DicomWriter dicomWriter, IMediaBaseModel model)
        {
            dicomWriter.SetStringValue(0x08, 0x0060, GetDicomModalityForMediaClassification(model.MediaDescriptor.Classification));

            var seriesInstanceUid = SeriesInstanceUid(model);
            dicomWriter.SetStringValue(0x20, 0x000E, seriesInstanceUid);

            dicomWriter.SetStringValue(0x20, 0x0011, GetSeriesNumberForClassicTakeType(model.MediaDescriptor));

            // Volume series reuse the series UID as frame of reference UID (0020,0052) and write
            // fixed values for patient position (0018,5100) and presentation LUT shape
            // (2050,0020).
            if (model.MediaDescriptor.Category == MediaCategory.Volume)
            {
                dicomWriter.SetStringValue(0x18, 0x5100, "HFS"); // Patient Position HFS
                dicomWriter.SetStringValue(0x2050, 0x0020, "IDENTITY"); // Presentation LUT Shape
                dicomWriter.SetStringValue(0x20, 0x52, seriesInstanceUid); // Frame of Reference UID (definition within the context of a different series - not sure if really the right thing to do)
                dicomWriter.InsertEmptyTag(0x0020, 0x1040); // Position Reference Indicator
            }
            else
            {
                // Models that are neither volumes nor raster images get no extra tags here. For
                // raster images, any source pixel format other than Bgr24 sets Presentation Intent
                // Type (0008,0068); Bgr24 colour images leave it unset.
                var rasterImageModel = model as IRasterImageModel;
                if (rasterImageModel != null && rasterImageModel
                        .GetDefaultSourceInstance().RasterImage.Header.Format != PixelFormats.Bgr24)
                    dicomWriter.SetStringValue(0x08, 0x0068, "FOR PRESENTATION"); //converted to grayScale
            }
            // Acquisition date-time, content date and content time all take the creation time
            // stamp, matching the study date and time.
            dicomWriter.DicomMediaInfo.AcquisitionDateTime = model.CreationTimeStamp;

            dicomWriter.DicomMediaInfo.ContentDate = model.CreationTimeStamp;
            dicomWriter.DicomMediaInfo.ContentTime = model.CreationTimeStamp;
        }

        /// <summary>
        /// The series UID is the study UID plus the series number; volumes also append the model
        /// Id, so each volume forms its own series. 2D images of one take type, patient and day
        /// share a series. For example, study ...42.10 with take type XI gives ...42.10.1, and a
        /// volume with Id 7 gives ...42.10.100.7.
        /// </summary>
        private static string SeriesInstanceUid(IMediaBaseModel baseModel)
        {
            var seriesInstanceUid = StudyInstanceUid(baseModel) + "." + GetSeriesNumberForClassicTakeType(baseModel.MediaDescriptor);

            if (baseModel.MediaDescriptor.Category == MediaCategory.Volume)
                return seriesInstanceUid + "." + baseModel.Id;

            return seriesInstanceUid;
        }

        /// <summary>
        /// Joins the fixed root, the fixed sub-domain, the patient key formatted with invariant
        /// culture ('0' when there is no patient) and the day count since the epoch. As a result,
        /// all media of one patient created on the same day share one study UID.
        /// </summary>
        private static  string StudyInstanceUid(IMediaBaseModel baseModel)
        {
            var patientID = baseModel.RootNode.Patient == null ? 
                "0" : baseModel.RootNode.Patient.Key.ToString(CultureInfo.InvariantCulture);

            const string rootUid = "1.3.6.1.4.1.25790";
            const string subDomain = "1.2";
            // TimeSpan.Days truncates, so creation at any hour of the tenth day after the epoch
            // still counts as 10.
            var twoDayTimed = (baseModel.CreationTimeStamp - new DateTime(1900, 1, 1)).Days;
            return string.Format("{0}.{1}.{2}.{3}", rootUid, subDomain, patientID, twoDayTimed);
        }

        /// <summary>
        /// Raster images map their classic take type code to a number: XI to '1' up through VX to
        /// '6', any other code to '0'. Volumes get '100', video sequences '900' and every other
        /// category '0'.
        /// </summary>
        private static  string GetSeriesNumberForClassicTakeType(IMediaBaseDescriptorModel descriptor)
        {
            if (descriptor.Category == MediaCategory.RasterImage)
            {
                var type = ClassicTakeTypeHelper.GetType(descriptor.ClassicTakeType);
                switch (type)
                {
                    case "XI":
                        return "1";
                    case "XP":
                        return "2";
                    case "XC":
                        return "3";
                    case "XS":
                        return "4";
                    case "VI":
                        return "5";
                    case "VX":
                        return "6";
                    default:
                        return "0";
                }
            }
            if (descriptor.Category == MediaCategory.Volume)
                return "100";
            if (descriptor.Category == MediaCategory.VideoSequence)
                return "900";

            return "0";
        }

        /// <summary>
        /// XPARTIAL gives PX. The photo group from XSIROSCamCX to XPlainPlattenImage gives XC, and
        /// IO3D, MESH, ORTHO2D and THREESHAPE give IO. The other named entries up to XOMNILABDUAL
        /// give DX. UNDEFINED, the last four listed and any unlisted value give an empty string.
        /// Both this table and the SOP class table below default to empty, so a new classification
        /// needs an entry in each.
        /// </summary>
        private static  string GetDicomModalityForMediaClassification(MediaClassification classification)
        {
            switch (classification)
            {
                case MediaClassification.UNDEFINED:
                    return string.Empty;
                case MediaClassification.XPANORAMIC:
                case MediaClassification.ExtraoralXRayOPG:
                case MediaClassification.ExtraoralXRay:
                case MediaClassification.ExtraoralXRayCeph:
                case MediaClassification.ExtraoralXRayCephLateral:
                case MediaClassification.ExtraoralXRayCephAP:
                case MediaClassification.ExtraoralXRayCephPA:
                case MediaClassification.ExtraoralXRayBitewing:
                case MediaClassification.ExtraoralXRayTMJ:
                case MediaClassification.ExtraoralXRaySinus:
                    return "DX";
                case MediaClassification.XPARTIAL:
                    return "PX";
                case MediaClassification.XOPT:
                    return "DX";
                case MediaClassification.XINTRAORAL:
                case MediaClassification.IntraoralXRay:
                case MediaClassification.IntraoralXRayStatus:
                case MediaClassification.IntraoralXRayBitewing:
                case MediaClassification.IntraoralXRayEndoSequence:
                    return "DX";
                case MediaClassification.XDIAGNOSTIX4D:
                    return "DX";
                case MediaClassification.XDIAGNOSTIX4DMONO:
                    return "DX";
                case MediaClassification.XPromFalZS1155:
                    return "DX";
                case MediaClassification.XiTeroXperienceRGB:
                    return "DX";
                case MediaClassification.XiTeroXperienceMono:
                    return "DX";
                case MediaClassification.XGalileos:
                    return "DX";
                case MediaClassification.XPhoto:
                    return "DX";
                case MediaClassification.X3D:
                case MediaClassification.CBVT:
                case MediaClassification.ExtraoralXRayVolume:
                    return "DX";
                case MediaClassification.XVISTA:
                    return "DX";
                case MediaClassification.XVistaCobone:
                    return "DX";
                case MediaClassification.XOmnilab:
                    return "DX";
                case MediaClassification.XOMNILABDUAL:
                    return "DX";
                case MediaClassification.XSIROSCamCX:
                case MediaClassification.IntraoralPhoto:
                case MediaClassification.IntraoralPhotoStatus:
                case MediaClassification.ExtraoralPhoto:
                case MediaClassification.ExtraoralPhotoStatus:
                case MediaClassification.Photo:
                    return "XC";
                case MediaClassification.XVistaHERASeries:
                    return "XC";
                case MediaClassification.XDIAGNOCAMImpression:
                    return "XC";
                case MediaClassification.XHDI:
                    return "XC";
                case MediaClassification.XSirius:
                    return "XC";
                case MediaClassification.XPlain:
                    return "XC";
                case MediaClassification.XPlainPlattenImage:
                    return "XC";
                case MediaClassification.IO3D:
                    return "IO";
                case MediaClassification.MESH:
                    return "IO";
                case MediaClassification.ORTHO2D:
                    return "IO";
                case MediaClassification.THREESHAPE:
                    return "IO";
                case MediaClassification.SIRONAPANORAMIC:
                    return string.Empty;
                case MediaClassification.SONICONVC150:
                    return string.Empty;
                case MediaClassification.GENERICPLUTODEVICESINGLECHANNELRAY:
                    return string.Empty;
                case MediaClassification.GENERICPLUTODEVICEMULTICHANNELRAY:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Parallel table for the SOP class UID. Classifications that map to DX or PX here map to
        /// digital X-ray for presentation, except X3D, CBVT and ExtraoralXRayVolume, which get the
        /// 3D craniofacial class. The XC group maps to VL photographic, the IO group to intra-oral
        /// X-ray for presentation, and the rest to an empty string.
        /// </summary>
        private static  string GetDicomSopClassForForMediaClassification(MediaClassification classification)
        {
            switch (classification)
            {
                case MediaClassification.UNDEFINED:
                    return string.Empty;
                case MediaClassification.XPANORAMIC:
                case MediaClassification.ExtraoralXRayOPG:
                case MediaClassification.ExtraoralXRay:
                case MediaClassification.ExtraoralXRayCeph:
                case MediaClassification.ExtraoralXRayCephLateral:
                case MediaClassification.ExtraoralXRayCephAP:
                case MediaClassification.ExtraoralXRayCephPA:
                case MediaClassification.ExtraoralXRayBitewing:
                case MediaClassification.ExtraoralXRayTMJ:
                case MediaClassification.ExtraoralXRaySinus:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XPARTIAL:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XOPT:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XINTRAORAL:
                case MediaClassification.IntraoralXRay:
                case MediaClassification.IntraoralXRayStatus:
                case MediaClassification.IntraoralXRayBitewing:
                case MediaClassification.IntraoralXRayEndoSequence:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XDIAGNOSTIX4D:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XDIAGNOSTIX4DMONO:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XPromFalZS1155:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XiTeroXperienceRGB:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XiTeroXperienceMono:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XGalileos:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XPhoto:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.X3D:
                case MediaClassification.CBVT:
                case MediaClassification.ExtraoralXRayVolume:
                    return XRay3DCraniofacialImageStorage;
                case MediaClassification.XVISTA:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XVistaCobone:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XOmnilab:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XOMNILABDUAL:
                    return DigitalXRayImageStorageForPresentation;
                case MediaClassification.XSIROSCamCX:
                case MediaClassification.IntraoralPhoto:
                case MediaClassification.IntraoralPhotoStatus:
                case MediaClassification.ExtraoralPhoto:
                case MediaClassification.ExtraoralPhotoStatus:
                case MediaClassification.Photo:
                    return VLPhotographicImageStorage;
                case MediaClassification.XVistaHERASeries:
                    return VLPhotographicImageStorage;
                case MediaClassification.XDIAGNOCAMImpression:
                    return VLPhotographicImageStorage;
                case MediaClassification.XHDI:
                    return VLPhotographicImageStorage;
                case MediaClassification.XSirius:
                    return VLPhotographicImageStorage;
                case MediaClassification.XPlain:
                    return VLPhotographicImageStorage;
                case MediaClassification.XPlainPlattenImage:
                    return VLPhotographicImageStorage;
                case MediaClassification.IO3D:
                    return DigitalIntraOralXRayImageStorageForPresentation;
                case MediaClassification.MESH:
                    return DigitalIntraOralXRayImageStorageForPresentation;
                case MediaClassification.ORTHO2D:
                    return DigitalIntraOralXRayImageStorageForPresentation;
                case MediaClassification.THREESHAPE:
                    return DigitalIntraOralXRayImageStorageForPresentation;
                case MediaClassification.SIRONAPANORAMIC:
                    return string.Empty;
                case MediaClassification.SONICONVC150:
                    return string.Empty;
                case MediaClassification.GENERICPLUTODEVICESINGLECHANNELRAY:
                    return string.Empty;
                case MediaClassification.GENERICPLUTODEVICEMULTICHANNELRAY:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }
    }
}
