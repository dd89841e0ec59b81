/*
 * Turns DICOM slice files from other vendors into volume media infos for import.
 * GatherThirdPartyVolume keeps only .dcm paths, lets ThirdPartyReader group them into media
 * descriptions, and maps each description to a MediaInfo. That MediaInfo carries patient data, an
 * acquisition time, an estimated raw size, and a hash and preview built from the middle slice.
 * Voxel data is loaded lazily: the import delegate and LoadThirdPartyVolume share one captured
 * volume variable, so whichever runs first reads the slices and the other reuses that model. For
 * import, the volume is placed under two scan models.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ManagedDcmtkWrapper2;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage;

namespace Evvovik.MediaImExport.FileImport
{
    public class ThirdPartyImporter : IThirdPartyImporter
    {
        /// <summary>
        /// The one reader instance serves both description gathering and the later slice loading.
        /// </summary>
        private readonly ThirdPartyReader _thirdPartyReader;

        public ThirdPartyImporter()
        {
            _thirdPartyReader = new ThirdPartyReader();
        }

        public IReadOnlyCollection<MediaInfo> GatherThirdPartyVolume(string[] paths)
        {
            // The extension check ignores case, so ".DCM" is accepted; paths without an extension
            // are dropped.
            var dicomPaths = paths.Where(it=>string.Equals(Path.GetExtension(it), ".dcm", System.StringComparison.OrdinalIgnoreCase)).ToArray();
            var mediaDescription = _thirdPartyReader.GetMediaDescription(dicomPaths);
            // When nothing is found, a single failed MediaInfo is returned, named after the first
            // path, or after an empty string when no paths were given.
            if (!mediaDescription.Any())
            {
                return new[] { MediaInfo.Fail("No Third Party Data found", paths.FirstOrDefault() ?? "") }.ToList();
            }
            return mediaDescription.Select(ToMediaInfo).ToList();
        }

        private MediaInfo ToMediaInfo(MediaDescription description)
        {
            // Patientendaten vorbereiten 
            string firstName;
            string lastName;
            CommonImportExportTools.DecomposeDicomPatient(description.PatientName, out firstName, out lastName);
            // The birth date is required; a birth time only adds the time of day to it.
            var birthDay = TryCombineDateAndTime(
                DicomVRConverter.ParseDicomDate(description.PatientBirthdate),
                DicomVRConverter.ParseDicomTime(description.PatientBirthtime));
            var patientInfo = new PatientImportInfo(firstName, lastName, birthDay);
            // Geben die DICOM Daten Auskunft über den Acquisition-Timestamp ?
            var acquisitionDateTime = DicomVRConverter.ParseDicomDateTime(description.AcquisitionDateTime)
                ?? TryCombineDateAndTime(
                DicomVRConverter.ParseDicomDate(description.AcquisitionDate),
                DicomVRConverter.ParseDicomTime(description.AcquisitionTime));
            //Gibt die Anzahl der Bytes im Rohdatenstream an.
            var rawMediaSize = description.VoxelCountX * description.VoxelCountY * description.VoxelCountZ * (description.BitsPerVoxel == 8 ? 1 : 2);

            var middleSlice = description.MiddleSlice;
            // The hash is taken before AmplifyWordValues shifts the slice in place, so it covers
            // the bytes as read.
            var hash = HashingAlgorithm.ComputeHash(middleSlice, HashingAlgorithm.HashAlgorithmType.Sha256);
            var rasterImageHeader = new RasterImageHeader(
                description.VoxelCountX,
                description.VoxelCountY,
                description.BitsPerVoxel == 8
                    ? System.Windows.Media.PixelFormats.Gray8
                    : System.Windows.Media.PixelFormats.Gray16
            , null, null);

            // Shifting before the preview makes the preview use the full 16-bit range instead of
            // the low data bits.
            AmplifyWordValues(middleSlice, description.DataBitsPerVoxel);

            var previewImageStream = CommonImportExportTools.CreatePreviewImage(middleSlice, rasterImageHeader);

            var voxelSizes = CommonImportExportTools.GetVoxelSize(null, description.PixelSpacing, description.ImagerPixelSpacing, description.SliceThickness);

            var volumeHeader = new VolumeHeader(description.VoxelCountX, description.VoxelCountY, description.VoxelCountZ, voxelSizes[0], voxelSizes[1], voxelSizes[2], description.BitsPerVoxel, description.DataBitsPerVoxel);

            // The volume is shared by both lambdas below: the first caller loads it and later
            // calls reuse the same model.
            IVolumeModel volume = null;
            var mediaInfo = new MediaInfo(
                (mediafactory, progresssequencefactory, parent)=>
                    {
                        if (volume == null)
                            volume = LoadVolume(mediafactory, volumeHeader, description.orderedSlicePaths, acquisitionDateTime);
                        // Each call builds a new scan tree around the same volume.
                        return LoadVolumeTree(mediafactory, volume);
                    },
                description.Filepath,
                "XRay3D.Volume.3rdParty",
                acquisitionDateTime,
                rawMediaSize,
                hash,
                new PreviewImageImportInfo(".png", previewImageStream),
                patientInfo,
                false)
                {
                    LoadThirdPartyVolume = (IMediaFactory mediaFactory, System.Func<IProgressSequence> progressSequenceFactory)=>
                    {
                        if (volume == null)
                            volume = LoadVolume(mediaFactory, volumeHeader, description.orderedSlicePaths, acquisitionDateTime);
                        return volume;
                    }
                };

            return mediaInfo;
        }

        private IVolumeModel LoadVolume(IMediaFactory mediaFactory, VolumeHeader volumeHeader, string[] orderedSlicePaths, System.DateTime? acquisitionDateTime)
        {
            // Rounds up to whole bytes, for example 12 bits give (12+7)/8 = 2 and 8 bits give 1.
            var bytesPerPixel = (volumeHeader.BitsPerVoxel + 7) / 8;
            var bytesPerSlice = volumeHeader.VoxelCountX * volumeHeader.VoxelCountY * bytesPerPixel;
            var volumedata = _thirdPartyReader.LoadVolume(orderedSlicePaths, bytesPerSlice);

            // Only the acquisition time is known for third-party data; every other acquisition
            // field stays unset.
            var thirdPartyVolumeAcquisitionInfo = new AcquisitionInfoSource(new AcquisitionInfoS42
            {
                AcquisitionDateTime = acquisitionDateTime
            }, false);

            var modelVolume = mediaFactory.CreateMediaModel<IVolumeModel>("XRay3D.Volume.3rdParty");
            modelVolume.Import(volumeHeader, thirdPartyVolumeAcquisitionInfo, volumedata);
            modelVolume.IsInitial = true;
            modelVolume.IsLoaded = true;
            return modelVolume;
        }

        private MediaLoadResult LoadVolumeTree(IMediaFactory mediaFactory, IMediaBaseModel volume)
        {
            // The hierarchy is Scan, then XRay3D.Scan, then the volume, and only the outer Scan is
            // returned.
            var rootForImportedVolume = mediaFactory.CreateMediaModel<IScanModel>("XRay3D.Scan");
            rootForImportedVolume.AddChild(volume);
            var scanRoot = mediaFactory.CreateMediaModel<IScanModel>("Scan");
            scanRoot.AddChild(rootForImportedVolume);
            return new MediaLoadResult(scanRoot);
        }

        private static void AmplifyWordValues(byte[] middleSlice, int databits)
        {
            // Übertrage die nutzbaren Datenbits nun in die höchstwertigen 9-16bit des Datenvektors.
            // Das erleichtert später bei der Softwareverarbeitung 9-16bit auf 8bit zu reduzieren.

            if (!(databits > 8 && databits < 16)) return;

            // Only depths of 9 to 15 bits are shifted. For example, 12 bits give a shift of 4,
            // turning 0x0FFF into 0xFFF0. Each byte pair is read as a ushort with BitConverter's
            // byte order and written back. The extra i++ makes the loop advance two bytes per
            // word.
            ushort shift = (ushort)(16 - databits);

            for (int i = 0; i < middleSlice.Length; i++)
            {
                var shifted_word = System.BitConverter.GetBytes((ushort)(System.BitConverter.ToUInt16(middleSlice, i) << shift));
                middleSlice[i] = shifted_word[0];
                i++;
                middleSlice[i] = shifted_word[1];
            }

        }

        /// <summary>
        /// A missing date yields null even when a time is present. A time contributes only its time
        /// of day, added to the date's midnight; for example, a date plus a time of 14:30 gives
        /// that day at 14:30. Without a time, the date is returned unchanged.
        /// </summary>
        public System.DateTime? TryCombineDateAndTime(System.DateTime? dateTag, System.DateTime? timeTag)
        {
            if (!dateTag.HasValue) return null;
            if (timeTag.HasValue)
            {
                var date = dateTag;
                var time = timeTag.Value.TimeOfDay;
                return date?.Date + time;
            }
            return dateTag;
        }
    }
}
