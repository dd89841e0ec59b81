/*
 * Recognises multi-frame monochrome DICOM volumes and turns each one into a deferred import
 * description. GatherMedia reads only the header and one slice through GetMediaInfo. GetMediaInfo
 * checks a chain of conditions and returns null as soon as one fails; otherwise it builds a
 * MediaInfo carrying size, hash, preview and patient data. The voxel import itself is postponed:
 * the MediaInfo holds a delegate that later calls ImportXRay3DVolume. That method opens a fresh
 * stream from the same provider, reads all voxel data and wraps the volume in a two-level scan
 * hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileImport
{
    public class DicomMultiFrameFileImporter : IMediaFileImporter
    {
        public List<string> GetSupportedFileExtensions()
        {
            // A new list is created on each call, so a caller may change it without affecting
            // later calls.
            return new List<string> {".dcm"};
        }
        
        [CanBeNull]
        public IMediaInfoSource GatherMedia(IStreamProvider streamProvider)
        {
            // A null result means the file is not an importable volume, and it is passed on as
            // null instead of being wrapped.
            var imageInfo = GetMediaInfo(streamProvider);
            return imageInfo == null
                ? null
                : new SingleMediaInfoSource(imageInfo);
        }

        [CanBeNull]
        private static MediaInfo GetMediaInfo(IStreamProvider streamProvider)
        {
            // This stream and reader serve only the header scan and are disposed before the
            // returned delegate can run, which is why ImportXRay3DVolume asks the provider for its
            // own stream.
            using (var stream = streamProvider.ProvideStream())
            {
                using (var dicomreader = new DicomReader(stream))
                {
                    // When third-party volumes are not allowed, a file passes only if its
                    // Manufacturer tag exists and, upper-cased, starts with the prefix checked
                    // below; a missing tag rejects the file.
                    if (!CommonImportExportTools.AllowThirdPartyVolumeImport())
                    {
                        //evvovik volume -> Manufacturer "Evvovik Dental Systems GmbH"
                        var dicomManufacturer = dicomreader.DicomMediaInfo.Manufacturer;
                        if (dicomManufacturer == null ||
                            !dicomManufacturer.ToUpper().StartsWith("EVVOVIK")) return null;
                    }

                    if (dicomreader.IsDicomFile())
                    {
                        // NumberOfFrames is nullable and a missing value compares as false, so
                        // single-frame files and files without the tag are both rejected here.
                        if (dicomreader.DicomImaging.NumberOfFrames > 1)
                        {
                            // Only the MONOCHROME2 photometric interpretation is accepted,
                            // compared against the enum member's name as a string.
                            if (dicomreader.DicomImaging.PhotometricInterpretation ==
                                VelnoLin.Tools.MediaFileIO.DicomTagGroups.DicomImagingGroup.Photometric_Interpretation
                                    .MONOCHROME2.ToString())
                            {
                                //get pixel pitch
                                var pimple = CommonImportExportTools.GetVoxelSize(dicomreader);
                                // GetVoxelSize may return null; otherwise its first three entries
                                // are used as the X, Y and Z voxel spacing.
                                if (pimple != null)
                                {
                                    // All five tags are needed for the header and the size
                                    // computation; if any one is missing, the method falls through
                                    // to the final null.
                                    if (dicomreader.DicomImaging.Columns.HasValue &&
                                        dicomreader.DicomImaging.Rows.HasValue &&
                                        dicomreader.DicomImaging.NumberOfFrames.HasValue &&
                                        dicomreader.DicomImaging.BitsAllocated.HasValue &&
                                        dicomreader.DicomImaging.BitsStored.HasValue)
                                    {
                                        //acquired
                                        var bitsstored = dicomreader.DicomImaging.BitsStored.Value;
                                        var columns = dicomreader.DicomImaging.Columns.Value;
                                        var rows = dicomreader.DicomImaging.Rows.Value;
                                        var numberofframes = dicomreader.DicomImaging.NumberOfFrames.Value;
                                        var voxelX = pimple[0];
                                        var voxelY = pimple[1];
                                        var voxelZ = pimple[2];

                                        //volume header
                                        var volumeHeader = new VolumeHeader(columns, rows, numberofframes,
                                            voxelX, voxelY, voxelZ,
                                            (int) dicomreader.DicomImaging.BitsAllocated.Value, (int) bitsstored);

                                        //get middle slice for preview image
                                        var middleSlice = dicomreader.ByteRawDataSlicesAt();

                                        var acquisitiondatetime = dicomreader.AcquisitionDateTime();

                                        // Byte size of the whole volume, with two bytes per voxel
                                        // unless the header reports 8 bits; e.g. 400 x 400 x 300
                                        // voxels at 16 bits give 96,000,000 bytes.
                                        var datasize = volumeHeader.VoxelCountX *
                                                       volumeHeader.VoxelCountY *
                                                       volumeHeader.VoxelCountZ *
                                                       (volumeHeader.BitsPerVoxel == 8 ? 1 : 2);

                                        // The hash covers the slice bytes, not the whole file, and
                                        // is taken before ComputePreview rewrites that same array
                                        // in place; computing it after the preview would give a
                                        // different hash.
                                        var md5Hash = VelnoLin.Tools.Cryptography.HashingAlgorithm.ComputeHash(middleSlice,
                                            VelnoLin.Tools.Cryptography.HashingAlgorithm.HashAlgorithmType.Md5);

                                        var previewImageImportInfo = ComputePreview(middleSlice, volumeHeader, bitsstored);

                                        // get patient info
                                        var patientInfo = CommonImportExportTools.GetPatientInfoNoFilter(dicomreader);

                                        //create import carrier
                                        MediaInfo.CreateImportedMediaModel ModelPeter =
                                            delegate(IMediaFactory manager, Func<IProgressSequence> progressSequenceFactory, INewMediaBaseModel parent)
                                            {
                                                // The delegate captures volumeHeader and
                                                // streamProvider, ignores its progress factory and
                                                // parent arguments, and does its work only when the
                                                // import is carried out.
                                                return ImportXRay3DVolume(volumeHeader, streamProvider, manager);
                                            };

                                        // The media type key matches the one ImportXRay3DVolume
                                        // uses for the volume model, and the series instance UID
                                        // becomes the identifier.
                                        var mediaInfo = new MediaInfo(
                                            ModelPeter,
                                            streamProvider.Filepath,
                                            "XRay3D.Volume", 
                                            acquisitiondatetime, datasize, md5Hash, previewImageImportInfo,
                                            patientInfo)
                                        {Identifier = dicomreader.DicomStudy.SeriesInstanceUID};
                                        return mediaInfo;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Prepares the slice for display and encodes it through CreatePreviewImage, labelled as
        /// .png; the caller's array is modified in place.
        /// </summary>
        private static PreviewImageImportInfo ComputePreview(byte[] middleSlice, VolumeHeader volumeHeader,
            ushort bitsstored)
        {
            //16bit allocated but 12bit effectively stored -> pixel value shift up to full 16Bit
            if (bitsstored > 8 && bitsstored < 16)
            {
                // Moves the stored bits to the top of the 16-bit word so the preview spans the
                // full gray range; e.g. 12 stored bits give a shift of 4, turning 0x0ABC into
                // 0xABC0. Samples with 8 or 16 stored bits are left as they are.
                var bitshift = (ushort) (16 - bitsstored);

                // Walks the buffer two bytes at a time because the body advances i once more, so
                // each iteration reads and writes one 16-bit sample in BitConverter byte order.
                for (var i = 0; i < middleSlice.Length; i++)
                {
                    var ushortBytes = BitConverter.GetBytes((ushort) (BitConverter.ToUInt16(middleSlice, i) << bitshift));
                    middleSlice[i] = ushortBytes[0];
                    i++;
                    middleSlice[i] = ushortBytes[1];
                }
            }

            // The pixel format follows the header's bits per voxel: an 8-bit volume becomes Gray8
            // and any other depth Gray16.
            var rih = new RasterImageHeader(volumeHeader.VoxelCountX,
                volumeHeader.VoxelCountY,
                volumeHeader.BitsPerVoxel == 8 ? PixelFormats.Gray8 : PixelFormats.Gray16, null, null);

            var stream = CommonImportExportTools.CreatePreviewImage(middleSlice, rih);
            return new PreviewImageImportInfo(".png", stream);
        }

        /// <summary>
        /// Evvovik proprietary multi frame DICOM format import instructions
        /// </summary>
        /// <param name="volumeHeader"></param>
        /// <param name="streamprovider"></param>
        /// <param name="mediaFactory"></param>
        /// <returns></returns>
        [CanBeNull]
        private static MediaLoadResult ImportXRay3DVolume(VolumeHeader volumeHeader, IStreamProvider streamprovider,
            IMediaFactory mediaFactory)
        {
            // Reopens the file through the provider, because the stream used by GetMediaInfo has
            // already been disposed by the time this runs.
            using (var stream = streamprovider.ProvideStream())
            {
                using (var dicomreader = new DicomReader(stream))
                {
                    // The raw header buffer, tagged as a volume header, becomes the acquisition
                    // info attached to the volume.
                    var ai =
                        new AcquisitionInfoSource(new DicomRawInfo(dicomreader.GetHeaderBuffer(),
                            DicomHeaderType.DHT_VOLUME));
                    var volumemodel = mediaFactory.CreateMediaModel<IVolumeModel>("XRay3D.Volume");
                    // Unlike GetMediaInfo, which reads a single slice, this reads the full voxel
                    // data of the file.
                    volumemodel.Import(volumeHeader, ai, dicomreader.ByteRawData());
                    volumemodel.IsInitial = true; //should always be true

                    // Builds the chain Scan > XRay3D.Scan > XRay3D.Volume; only the outer scan
                    // model is returned, and the inner models are reached through its children.
                    var xray3dscanmodel = mediaFactory.CreateMediaModel<IScanModel>("XRay3D.Scan");
                    xray3dscanmodel.AddChild(volumemodel);

                    var scanmodel = mediaFactory.CreateMediaModel<IScanModel>("Scan");
                    scanmodel.AddChild(xray3dscanmodel);

                    return new MediaLoadResult(scanmodel);
                }
            }
        }
    }
}
