/*
 * Writes image-pixel, geometry and display attributes into a DICOM file through a DicomFileWriter,
 * with one write-only property per tag. Each setter makes a single SetTag call, so no call order
 * is needed. A null or empty-nullable value makes no call at all. Counts and bit sizes go to the
 * writer as ushort. Fractional values are turned into invariant-culture text, so a comma-decimal
 * locale cannot produce "0,5" in the file. The two spacing properties join a pair of numbers with
 * a backslash.
 */
using System;
using System.Globalization;
using DicomFileWrapper;

namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    public class DicomImagingGroupWrite
    {

        public enum Photometric_Interpretation
        {
            RGB,
            MONOCHROME1,
            MONOCHROME2
        }

        /// <summary>
        /// The writer that receives every tag set through this class. It is supplied by the caller
        /// and is not created here.
        /// </summary>
        private readonly DicomFileWriter _dcmAccess;

        public DicomImagingGroupWrite(DicomFileWriter dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }

        public ushort? SamplesPerPixel
        {
            set
            {
                if (!value.HasValue) return;
                _dcmAccess.SetTag(0x0028, 0x0002, value.Value);
            }
        }

        public string PhotometricInterpretation
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0028, 0x0004, value);
            }
        }

        public ushort? PlanarConfiguration
        {
            set
            {
                if (!value.HasValue) return;

                _dcmAccess.SetTag(0x0028, 0x0006, value.Value);
            }
        }

        public int? NumberOfFrames
        {
            set
            {
                if (!value.HasValue) return;
                // Unlike the ushort counts, the frame count is written as text. For example, 12
                // becomes "12".
                _dcmAccess.SetTag(0x0028, 0x0008, value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public ushort? Rows
        {
            set
            {
                if (!value.HasValue) return;
                _dcmAccess.SetTag(0x0028, 0x0010, value.Value);
            }
        }

        public ushort? Columns
        {
            set
            {
                if (!value.HasValue) return;
                _dcmAccess.SetTag(0x0028, 0x0011, value.Value);
            }
        }

        public double[] PixelSpacing
        {
            set
            {
                if (value == null) return;
                // Any array whose length is not exactly 2 is ignored without error. For example, {
                // 0.1 } or { 0.1, 0.2, 0.3 } writes nothing.
                if (value.Length != 2) return;

                var v1 = value[0].ToString(CultureInfo.InvariantCulture);
                var v2 = value[1].ToString(CultureInfo.InvariantCulture);
                    // Each half is cut, not rounded, to at most 16 characters, the DICOM
                    // decimal-string limit. For example, { 0.14285714285714285, 0.5 } becomes
                    // "0.14285714285714\0.5".
                    _dcmAccess.SetTag(0x0028, 0x0030, $"{v1.Substring(0, Math.Min(16, v1.Length))}\\{v2.Substring(0, Math.Min(16, v2.Length))}");
            }
        }

        public double[] ImagerPixelSpacing
        {
            set
            {
                if (value == null) return;
                if (value.Length != 2) return;

                var v1 = value[0].ToString(CultureInfo.InvariantCulture);
                var v2 = value[1].ToString(CultureInfo.InvariantCulture);
                // This uses the same two-value format as PixelSpacing but writes to tag
                // (0018,1164).
                _dcmAccess.SetTag(0x0018, 0x1164, $"{v1.Substring(0, Math.Min(16, v1.Length))}\\{v2.Substring(0, Math.Min(16, v2.Length))}");
            }
        }

        public ushort? BitsAllocated
        {
            set
            {
                if (!value.HasValue) return;

                _dcmAccess.SetTag(0x0028, 0x0100, value.Value);
            }
        }

        public ushort? BitsStored
        {
            set
            {
                if (!value.HasValue) return;

                _dcmAccess.SetTag(0x0028, 0x0101, value.Value);
            }
        }

        public ushort? HighBit
        {
            set
            {
                if (!value.HasValue) return;

                _dcmAccess.SetTag(0x0028, 0x0102, value.Value);
            }
        }

        public ushort? PixelRepresentation
        {
            set
            {
                if (!value.HasValue) return;

                _dcmAccess.SetTag(0x0028, 0x0103, value.Value);
            }
        }

        public double? WindowCenter
        {
            set
            {
                if (!value.HasValue) return;

                // Invariant culture keeps the dot as the decimal separator. For example, 0.5 is
                // written as "0.5" whatever the current culture is.
                _dcmAccess.SetTag(0x0028, 0x1050, value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double? WindowWidth
        {
            set
            {
                if (!value.HasValue) return;

                _dcmAccess.SetTag(0x0028, 0x1051, value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double? RescaleIntersept
        {
            set
            {
                if (!value.HasValue) return;

                _dcmAccess.SetTag(0x0028, 0x1052, value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double? RescaleSlope
        {
            set
            {
                if (!value.HasValue) return;

                _dcmAccess.SetTag(0x0028, 0x1053, value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public string PresentationLUTShape
        {
            set
            {
                if (value == null) return;

                // The string is written exactly as given, and its content is not checked.
                _dcmAccess.SetTag(0x2050, 0x0020, value);
            }
        }

        public string InstanceNumber
        {
            set
            {
                if (value == null) return;

                // The instance number is taken as a string and passed through unchanged, so the
                // caller controls its formatting.
                _dcmAccess.SetTag(0x0020, 0x0013, value);
            }
        }
    }
}
