/*
 * Computes a three-entry voxel size (two in-plane spacings, then slice thickness) by first
 * searching an XML string of a shared functional group sequence and, only when that yields
 * nothing, falling back to separate spacing and thickness values; the public overload takes raw
 * inputs, the extension method reads them from a DicomReader.
 */
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.Xml;
using System;
using System.Linq;
using System.Xml.Linq;

namespace VelnoLin.Tools.MediaFileIO
{
    public static class DicomReaderVoxelExtensions
    {
        /// <summary>
        /// Attempts to extract the voxel size from the XML string of SharedFunctionalGroupSequence.
        /// Falls back to 2D spacing and slice thickness if sequence parsing fails.
        /// </summary>
        public static double[] TryGetVoxelSize(string sharedFunctionalGroupSequence, double[] pixelSpacing, double[] imagerPixelSpacing, double? sliceThickness)
        {
            // The sequence result wins whenever it is non-null; the tag values are read only as a
            // fallback.
            return TryGetVoxelSizeFromSharedSequence(sharedFunctionalGroupSequence) ??
                   TryGetVoxelSizeFromTags(pixelSpacing, imagerPixelSpacing, sliceThickness);
        }

        /// <summary>
        /// Attempts to extract voxel size: [Δx, Δy, Δz] in mm from the DICOM object.
        /// </summary>
        public static double[] GetVoxelSize(this DicomReader dicomReader)
        {
            return TryGetVoxelSizeFromSharedSequence(dicomReader.DicomImaging.SharedFunctionalGroupSequence) ??
                   TryGetVoxelSizeFromTags(dicomReader.DicomImaging.PixelSpacing, dicomReader.DicomImaging.ImagerPixelSpacing, dicomReader.DicomRadiation.SliceThickness);
        }

        private static double[] TryGetVoxelSizeFromSharedSequence(string sharedFunctionalGroupSequence)
        {
            double[] spacingVec = null;
            double? zVal = null;

            // Every nested "element" at any depth is checked, so if a name appears more than once,
            // the last match overwrites earlier ones.
            foreach (var element in XDocumentUtil.SaveParse(sharedFunctionalGroupSequence).Descendants("element"))
            {
                string name = (string)element.Attribute("name");

                if (name == "PixelSpacing")
                    spacingVec = DicomVRConverter.ParseVec2D(element.Value);

                if (name == "SliceThickness")
                    zVal = DicomVRConverter.ParseDicomDecimalString(element.Value);
            }

            // Both parts are required: a PixelSpacing without a SliceThickness returns null,
            // sending the caller to the tag fallback.
            if (spacingVec == null || !zVal.HasValue)
                return null;

            return new double[] { spacingVec[0], spacingVec[1], zVal.Value };
        }

        private static double[] TryGetVoxelSizeFromTags(double[] pixelSpacing, double[] imagerPixelSpacing, double? sliceThickness)
        {
            // PixelSpacing takes precedence; for example, null PixelSpacing, ImagerPixelSpacing
            // [0.5, 0.5] and thickness 1.0 give [0.5, 0.5, 1.0].
            var spacing2D = pixelSpacing ?? imagerPixelSpacing;

            if (spacing2D == null || sliceThickness == null)
                return null;

            return new double[] { spacing2D[0], spacing2D[1], sliceThickness.Value };
        }
    }
}
