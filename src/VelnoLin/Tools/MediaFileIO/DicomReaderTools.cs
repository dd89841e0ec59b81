/*
 * Pixel and tag helpers for DICOM data: rescaling, inversion, a 12-to-16-bit shift and windowing
 * of raw sample bytes, plus a series UID lookup and trimming of NUL-padded strings. The gate
 * checks CanRescale, CanApplyWindowing and IsGrayScale decide whether a transform applies.
 * WindowedPixelData runs CanApplyWindowing before building its closure through GetWindowingFunc,
 * whose non-null assertions depend on that check having passed. Two-byte samples are read and
 * written with BitConverter, so they use the machine's byte order.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;

namespace VelnoLin.Tools.MediaFileIO
{
    internal abstract class DicomReaderTools
    {
        /// <summary>
        /// Gives a UID only for items whose SeriesDescription starts with "CTVolume"; a missing or
        /// empty SeriesInstanceUID element yields null, because the explicit string? cast of a null
        /// XElement is null.
        /// </summary>
        internal static string? TryGetSeriesInstanceUid(XContainer item)
        {
            if (item.XPathSelectElement("element[@name='SeriesDescription' and starts-with(.,'CTVolume')]") is not null)
            {
                return (string?)item.XPathSelectElement("element[@name='SeriesInstanceUID' and .!='']");
            }

            return null;
        }

        /// <summary>
        /// Each 8-bit sample becomes 255 minus itself, and each 16-bit sample 65535 minus itself
        /// (0x0010 becomes 0xFFEF); any other bitsAllocated, including null, returns an all-zero
        /// array of the input's length.
        /// </summary>
        internal static byte[] Invert(byte[] input, ushort? bitsAllocated)
        {
            var res = new byte[input.Length];

            if (bitsAllocated is 8)
            {
                for (var i = 0; i < input.Length; i++)
                {
                    res[i] = (byte)(255 - input[i]);
                }
            }
            else if (bitsAllocated is 16)
            {
                for (var i = 0; i < input.Length; i += 2)
                {
                    var sample = BitConverter.ToUInt16(input, i);
                    var invVal = BitConverter.GetBytes((ushort)(65535 - sample));
                    res[i] = invVal[0];
                    res[i + 1] = invVal[1];
                }
            }

            return res;
        }

        /// <summary>
        /// Takes an array of two byte 12-bit integers encoded as little endians, and shifts the bits four places to the different bytes.
        /// </summary>
        internal static byte[] Shift12BitsTo16(byte[] scaled)
        {
            var result = new byte[scaled.Length];
            // The shift happens on an int, and only the two low bytes are kept, so bits pushed
            // past bit 15 are dropped: 0x0FFF becomes 0xFFF0. A trailing odd byte stays zero.
            for (int i = 0; i < scaled.Length / 2; i++)
            {
                var shiftedBytes = BitConverter.GetBytes((BitConverter.ToUInt16(scaled, 2 * i)) << 4);
                result[2 * i] = shiftedBytes[0];
                result[(2 * i) + 1] = shiftedBytes[1];
            }

            return result;
        }

        /// <summary>
        /// Each sample maps to sample * slope + intercept, clamped to the sample range and
        /// truncated by the cast: an 8-bit 100 with slope 2 and intercept -10 gives 190. Other
        /// bitsAllocated values give all zeros.
        /// </summary>
        internal static byte[] ScaledPixelData(byte[] pixelData, ushort? bitsAllocated, double rescaleSlopeValue, double rescaleInterceptValue)
        {
            var res = new byte[pixelData.Length];

            if (bitsAllocated is 8)
            {
                for (var i = 0; i < pixelData.Length / 1; i++)
                {
                    var sample = (double)pixelData[i];
                    // Results outside 0..255 saturate, so a negative intercept gives 0, not a wrapped value.
                    res[i] = (byte)Math.Max(0, Math.Min(byte.MaxValue, sample * rescaleSlopeValue + rescaleInterceptValue));
                }
            }
            else if (bitsAllocated is 16)
            {
                for (var i = 0; i < pixelData.Length / 2; i++)
                {

                    var sample = (double)BitConverter.ToUInt16(pixelData, 2 * i);
                    // Negative or oversized results saturate to 0 or 65535 before the ushort cast.
                    var scaledBytes = BitConverter.GetBytes((ushort)Math.Max(0, Math.Min(ushort.MaxValue, sample * rescaleSlopeValue + rescaleInterceptValue)));
                    res[2 * i] = scaledBytes[0];
                    res[(2 * i) + 1] = scaledBytes[1];
                }
            }

            return res;
        }

        /// <summary>
        /// Applies the linear window. Example: center 40, width 400, output 0..255, slope 1,
        /// intercept -1024, raw 1064 gives 40, between the bounds -160 and 239, so the result is
        /// ((40 - 39.5) / 399 + 0.5) * 255, about 127.8. With a width of 1 or less, the two bounds
        /// meet or cross, so the middle branch and its division are never reached.
        /// </summary>
        internal static double CalcWindowedValue(double inputPixel, int minVal, int maxVal, double windowCenter, double windowWidth, double rescaleSlope,
            double rescaleIntercept)
        {
            double res;
            inputPixel = (inputPixel * rescaleSlope) + rescaleIntercept;
            if (inputPixel <= windowCenter - 0.5 - ((windowWidth - 1.0) / 2.0))
            {
                res = minVal;
            }
            else if (inputPixel > (windowCenter - 0.5) + ((windowWidth - 1.0) / 2.0))
            {
                res = maxVal;
            }
            else
            {
                res = (((inputPixel - (windowCenter - 0.5)) / (windowWidth - 1.0)) + 0.5) *
                      (maxVal - minVal) + minVal;
            }

            return res;
        }

        /// <summary>
        /// Returns false for RGB data, a missing center or width, or a BitsStored value outside 8,
        /// 12 and 16. The RGB test compares against the enum member's name.
        /// </summary>
        internal static bool CanApplyWindowing(DicomImagingGroup dicomImagingGroup)
        {
            var windowWidth = dicomImagingGroup.WindowWidth;
            if (dicomImagingGroup.PhotometricInterpretation is { } photoMetricInterpretation && photoMetricInterpretation == DicomImagingGroupWrite.Photometric_Interpretation.RGB.ToString())
            {
                return false;
            }

            var windowCenter = dicomImagingGroup.WindowCenter;
            if (!windowCenter.HasValue) return false;
            if (!windowWidth.HasValue) return false;
            return IsGrayScale(dicomImagingGroup);
        }

        internal static byte[] WindowedPixelData(DicomImagingGroup dicomImaging, byte[] pixelData)
        {
            byte[] res = default!;
            Func<ushort, double> windowingFunc = default!;
            int? bitsStored;

            // Data that cannot be windowed is returned as the same array instance, not a copy.
            if (CanApplyWindowing(dicomImaging))
            {
                res = new byte[pixelData.Length];
                windowingFunc = GetWindowingFunc(dicomImaging);
            }
            else
            {
                return pixelData;
            }

            bitsStored = dicomImaging.BitsStored;

            // The switch uses BitsStored, not BitsAllocated, so 12-bit samples are read as two
            // bytes each. The default branch is not reached, because CanApplyWindowing already
            // limits BitsStored to 8, 12 or 16.
            switch (bitsStored)
            {
                case 8:
                    for (var i = 0; i < pixelData.Length; i++)
                    {
                        var processVal = pixelData[i];
                        // 8-bit results are rounded, while the two-byte branch below truncates
                        // through the ushort cast.
                        res[i] = (byte)Math.Round(windowingFunc(processVal));
                    }

                    return res;
                case 12:
                case 16:
                    for (var i = 0; i < pixelData.Length / 2; i++)
                    {
                        var processVal = BitConverter.ToUInt16(pixelData, 2 * i);
                        var windowedVal = BitConverter.GetBytes((ushort)windowingFunc(processVal));
                        res[2 * i] = windowedVal[0];
                        res[(2 * i) + 1] = windowedVal[1];
                    }

                    return res;
                default:
                    return res;
            }
        }

        /// <summary>
        /// Absent slope and intercept fall back to 1 and 0. The output range is 0..2^BitsStored -
        /// 1, e.g. 0..4095 for 12 bits, so windowed 12-bit data stays within 12 bits.
        /// </summary>
        private static Func<ushort, double> GetWindowingFunc(object dicomImaging)
        {
            var windowCenter = ((DicomImagingGroup)dicomImaging).WindowCenter!.Value;
            var windowWidth = ((DicomImagingGroup)dicomImaging).WindowWidth!.Value;
            var effectiveRescaleSlope = (((DicomImagingGroup)dicomImaging).RescaleSlope is { } rescaleSlope) ? rescaleSlope : 1;
            var effectiveRescaleIntercept = ((DicomImagingGroup)dicomImaging).RescaleIntersept is { } rescaleIntercept ? rescaleIntercept : 0;
            var maxVal = (int)Math.Pow(2, ((DicomImagingGroup)dicomImaging).BitsStored!.Value) - 1;
            double Func(ushort inputPixel) => CalcWindowedValue(inputPixel, 0, maxVal,
                windowCenter, windowWidth, effectiveRescaleSlope, effectiveRescaleIntercept);

            return Func;
        }

        /// <summary>
        /// True only when both slope and intercept are present, the pair is not the identity, and
        /// IsGrayScale holds.
        /// </summary>
        internal static bool CanRescale(DicomImagingGroup dicomImagingGroup)
        {
            var rescaleSlope = dicomImagingGroup.RescaleSlope;
            if (!rescaleSlope.HasValue)
                return false;
            var rescaleIntercept = dicomImagingGroup.RescaleIntersept;
            if (!rescaleIntercept.HasValue)
                return false;
            // A slope of exactly 1 together with an intercept of exactly 0 disables rescaling,
            // since the values would not change.
            if (rescaleSlope.Value == 1 && rescaleIntercept.Value == 0)
                return false;
            return IsGrayScale(dicomImagingGroup);
        }

        /// <summary>
        /// Judges grayscale from BitsStored alone (8, 12 or 16); PhotometricInterpretation is not
        /// consulted here.
        /// </summary>
        internal static bool IsGrayScale(DicomImagingGroup dicomImagingGroup)
        {
            var bitsStored = dicomImagingGroup.BitsStored;

            if (!bitsStored.HasValue)
                return false;

            if (bitsStored.Value == 8)
                return true;

            if (bitsStored.Value == 12)
                return true;

            if (bitsStored.Value == 16)
                return true;

            return false;
        }

        /// <summary>
        /// Trailing NUL characters are removed after any length cut, and the limit is clamped to
        /// the string's length: "AB\0\0" with limit 3 becomes "AB\0" and then "AB".
        /// </summary>
        internal static string? ReadStringFrom(string? dump, uint? lengthLimit)
        {
            if (dump == null)
            {
                return null;
            }

            if (!lengthLimit.HasValue)
            {
                return dump.TrimEnd((char)0x00);
            }

            var length = Math.Min((int)lengthLimit.Value, dump.Length);

            return dump.Substring(0, length).TrimEnd((char)0x00);
        }
    }
}
