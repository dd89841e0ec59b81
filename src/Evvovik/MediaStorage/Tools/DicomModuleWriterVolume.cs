using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DicomWrapper;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaStorage.Tools
{
    internal static class DicomModuleWriterVolume
    {
        /// <summary>
        /// Set volume's pixel data in a DICOM file
        /// </summary>
        /// <param name="dicomWriter">Encoder for saving a media to a DICOM file</param>
        /// <param name="volumeModel">Volume model containing image source</param>
        public static void SetPixelData(this DicomWriter dicomWriter, IVolumeModel volumeModel)
        {
            // Volumes with more than 16 bits per voxel get no pixel data at all.
            if (volumeModel.BitsPerVoxel <= 8)
            {
                dicomWriter.ByteRawData = volumeModel.GetChunkBuffer(0);
            }
            else if (volumeModel.BitsPerVoxel <= 16)
            {
                dicomWriter.UInt16RawData = volumeModel.GetChunkBuffer(0);
            }
        }

        /// <summary>
        /// Create all the standard DICOM modules (for volume media)
        /// </summary>
        /// <param name="dicomWriter">Encoder for saving a media to a DICOM file</param>
        /// <param name="volumeModel">Volume model containing image source</param>
        /// <param name="dicomTags"> Contains additional data required for the creation of the DICOM module (e.g. jaw)</param>
        public static void CreateStandardDicomModules(this DicomWriter dicomWriter, IVolumeModel volumeModel, Dictionary<string, string> dicomTags = null)
        {
            // The functional groups are written before the image pixel tags. Rows and columns here
            // come from the Y and X voxel counts, cast to ushort.
            dicomWriter.CreateGeneralDicomModules(volumeModel);
            dicomWriter.SetSharedFunctionalGroup(volumeModel, dicomTags);
            dicomWriter.SetPerFrameFunctionalGroup(volumeModel);

            // Attributes required by Image Pixel Module Attributes
            dicomWriter.DicomImaging.PixelRepresentation = 0; // unsigned pixel representation
            dicomWriter.DicomImaging.SamplesPerPixel = 1;
            dicomWriter.DicomImaging.PhotometricInterpretation = "MONOCHROME2"; // black = min, white = max
            dicomWriter.DicomImaging.Rows = (ushort)volumeModel.VoxelCountY;
            dicomWriter.DicomImaging.Columns = (ushort)volumeModel.VoxelCountX;
            dicomWriter.DicomImaging.NumberOfFrames = (ushort)volumeModel.VoxelCountZ;
            dicomWriter.DicomImaging.BitsAllocated = (ushort)volumeModel.BitsPerVoxel;
            dicomWriter.DicomImaging.BitsStored = (ushort)volumeModel.DataBitsPerVoxel;
            dicomWriter.DicomImaging.HighBit = (ushort)(volumeModel.DataBitsPerVoxel - 1);

            // Attributes required by XRay 3D Image Module
            dicomWriter.SetStringValue(0x0008, 0x0008, "ORIGINAL\\PRIMARY\\VOLUME\\NONE");
            dicomWriter.SetStringValue(0x0028, 0x0301, "NO"); // no burned-in annotations
            dicomWriter.SetStringValue(0x0028, 0x2110, "00"); // no lossy image compression

            // Attributes required by XRay 3D Frame Type Macro
            dicomWriter.SetStringValue(0x0008, 0x9205, "MONOCHROME");
            dicomWriter.SetStringValue(0x0008, 0x9206, "VOLUME"); // XRay Tomo (Volume mode)
            dicomWriter.SetStringValue(0x0008, 0x9207, "NONE"); // no volume algorithm applied (2D original)

            // Attributes required by XRay 3D Reconstruction Module
            dicomWriter.SetStringValue(0x0018, 0x9004, "PRODUCT"); // production reconstruction

            // This repeats the PixelRepresentation value set at the start of this block, using the
            // raw tag.
            dicomWriter.SetUInt16Value(0x0028, 0x0103, 0); // pixel representation: unsigned
        }

        /// <summary>
        /// Each slice gets one item, indexed by its frame number. The Z position is the voxel size
        /// times the frame index, so frame 3 at 0.2 size sits at 0.6.
        /// </summary>
        private static void SetPerFrameFunctionalGroup(this DicomWriter dicomWriter, IVolumeModel volumeModel)
        {
            // Create Per-Frame Functional Groups Sequence for each frame
            for (int currFrame = 0; currFrame < volumeModel.VoxelCountZ; ++currFrame)
            {
                var value = new List<SequenceGroup>();

                // Add the Frame Content Sequence 
                value.Add(SequenceGroup("0020,9111",
                    new[]
                    {
                        Tag("0020,9056", "1"), // Stack ID
                        Tag("0020,9057", $"{currFrame}"), // Voxel Index
                        Tag("0020,9157", $"1\\{currFrame}") // Dimension index values
                    }));

                // Add Plane Position Sequence (custom description, includes table height at each frame)
                value.Add(SequenceGroup("0020,9113",
                    new[]
                    {
                        Tag("0020,0032", string.Format(CultureInfo.InvariantCulture, "0\\0\\{0}",
                            volumeModel.VoxelSizeZ*currFrame + 0
                            )) // Image Position (Patient)
                    }));

                // Add all sequences for the current frame
                dicomWriter.SetDcmSequence(0x5200, 0x9230, currFrame, value.ToArray());
            }
        }

        private static void SetSharedFunctionalGroup(this DicomWriter dicomWriter, IVolumeModel volumeModel, Dictionary<string, string> dicomTags)
        {
            // Invariant culture keeps a '.' as the decimal separator, because DICOM decimal
            // strings reject ','.
            var pixelSpacing = $"{volumeModel.VoxelSizeX.ToString(CultureInfo.InvariantCulture)}\\{volumeModel.VoxelSizeY.ToString(CultureInfo.InvariantCulture)}";

            var value = new List<SequenceGroup>();
            value.Add(SequenceGroup("PixelMeasuresSequence",
                new[]
                {
                    Tag("PixelSpacing", pixelSpacing),
                    Tag("SliceThickness", volumeModel.VoxelSizeZ.ToString(CultureInfo.InvariantCulture)),
                }));
            value.Add(SequenceGroup("PlaneOrientationSequence", // direction cosines for each patient slice dimension
                new[]
                {
                    Tag("ImageOrientationPatient", "1\\0\\0\\0\\1\\0") // x and y axes as they occur in the detector
                }));
            value.Add(SequenceGroup("FrameAnatomySequence",
                new[]
                {
                    Tag("CodingSchemeDesignator", "SNM3"),
                    GetLateralityTag(dicomTags)
                }));
            value.Add(SequenceGroup("FrameVOILUTSequence",
                new[]
                {
                    Tag("WindowCenter", "1024"), // 12 bit default
                    Tag("WindowWidth", "4096") // 12 bit default
                }));
            value.Add(SequenceGroup("XRay3DFrameTypeSequence",
                new[]
                {
                    Tag("FrameType", "DERIVED\\PRIMARY\\VOLUME\\NONE"),
                    Tag("PixelPresentation", "MONOCHROME"),
                    Tag("VolumetricProperties", "VOLUME"),
                    Tag("VolumeBasedCalculationTechnique", "NONE"),
                }));

            // Set Shared Functional Groups Sequence
            dicomWriter.SetDcmSequence(0x5200, 0x9229, 0, value.ToArray());
        }

        /// <summary>
        /// Falls back to "B" (both sides) when there is no "Page" entry, or when the entry holds
        /// none of the letters R, L, B or U.
        /// </summary>
        private static DicomTag GetLateralityTag(Dictionary<string, string> dicomTags)
        {
            if (dicomTags == null)
                return Tag("0020,9072", "B");

            if (!dicomTags.Any() || !dicomTags.ContainsKey("Page"))
                return Tag("0020,9072", "B");

            var lateralityStr = dicomTags["Page"]; // e.g.1241
            var regex = new System.Text.RegularExpressions.Regex("[^RLBU]");
            // Every character other than R, L, B or U is stripped, so the remaining letters are
            // joined in their original order.
            lateralityStr = regex.Replace(lateralityStr, string.Empty);

            return Tag("0020,9072", lateralityStr.IsNullOrEmpty() ? "B" : lateralityStr);
        }

        private static DicomTag Tag(string key, string value)
        {
            DicomTag tag;
            tag.key = key;
            tag.value = value;
            return tag;
        }

        private static SequenceGroup SequenceGroup(string key, DicomTag[] values)
        {
            return new SequenceGroup() {_key = key, _value = values};
        }
    }
}
