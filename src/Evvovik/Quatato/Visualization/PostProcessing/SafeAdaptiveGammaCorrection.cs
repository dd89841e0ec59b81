/*
 * Performs the same gamma selection and in-place lookup-table mapping as the pointer-based
 * version, but on a managed copy of the pixels. CorrectGamma copies the image into a ManagedImage,
 * finds the central-region maximum and builds a histogram up to it. It trims bins below 10 and
 * roughly the brightest tenth of counts, then bisects gamma toward a mean normalized brightness of
 * 0.25. It rewrites the copy through the table and finally copies the result back into the native
 * buffer. The mapping only touches the managed array, so the copy-back must come last.
 */
using System;
using System.Runtime.InteropServices;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.PostProcessing
{
    public class SafeAdaptiveGammaCorrection
    {
        private const int MaxIterations = 20;
        /// <summary>
        /// Weighted mean of normalized brightness raised to gamma that the bisection aims for,
        /// accepted within 0.0025.
        /// </summary>
        private const double TargetAvgBrightness = 0.25d;

        /// <summary>
        /// Returns the gamma chosen by bisection, strictly between 0.1 and 1.0, and overwrites the
        /// image with values in 0..absoluteMaxValue.
        /// </summary>
        public static double CorrectGamma(double defaultGamma, Image2DUShortCli image, ushort absoluteMaxValue)
        {
            var managed = new ManagedImage(image);
            double gamma = defaultGamma;

            var iLeft = image.Width / 4;
            // The top and bottom margin takes the value of MaxIterations, 20 rows, and a quarter
            // of the width is skipped on each side. Images 40 rows high or less keep all their
            // rows.
            var iTop = MaxIterations;
            if (image.Height <= 2 * iTop)
            {
                iTop = 0;
            }

            // The region maximum is the normalization reference. Pixels brighter than it lie
            // outside the region; they are left out of the histogram and clamp to the top lookup
            // entry.
            ushort iMaxVal = FindAreaMax(managed, iLeft, iTop, image.Width - iLeft, image.Height - iTop);

            int[] histo = ComputeHistogram(managed, iMaxVal);

            int i = iMaxVal;

            long iTotalHistoSum = GetAccumulatedQuantity(histo, 10, i);

            long iAugend = iTotalHistoSum / 10L;
            long iIterSum;
            // Walks down from the top bin until at least a tenth of the count in bins 10..iMaxVal
            // is passed or i reaches 10. i ends one below the last bin added, so h leaves out
            // those brightest bins.
            for (iIterSum = 0L; iIterSum < iAugend && i > 10; i--)
            {
                iIterSum += (i < histo.Length ? histo[i] : 0);
            }
            int iHistoLength90Perc = i;

            int h = iHistoLength90Perc;
            long iHistoSum = 0L;
            for (int j = 10; j <= h; j++)
            {
                iHistoSum += histo[j];
            }
            double iLowerBound = 0.1d;
            double iUpperBound = 1.0d;

            // A larger gamma darkens values in [0, 1]. A mean above the target therefore moves the
            // lower bound up, and a mean below moves the upper bound down. The first guess is
            // 0.55.
            for (int iIt = 0; iIt < MaxIterations; iIt++)
            {
                gamma = (iLowerBound + iUpperBound) / 2.0;
                double iAvgBrightness = 0.0;
                for (int j = 10; j <= h; j++)
                {
                    double dNormalized = j / (double)iMaxVal;
                    dNormalized = Math.Max(0.0, Math.Min(1.0, dNormalized));

                    iAvgBrightness += (Math.Pow(dNormalized, gamma) * histo[j]);
                }
                iAvgBrightness /= iHistoSum;

                if (iAvgBrightness > TargetAvgBrightness)
                {
                    iLowerBound = gamma;
                }

                if (iAvgBrightness < TargetAvgBrightness)
                {
                    iUpperBound = gamma;
                }

                if (Math.Abs(iAvgBrightness - TargetAvgBrightness) < 0.0025)
                {
                    break;
                }
            }
            ApplyGammaLut(managed, iMaxVal, gamma, absoluteMaxValue);

            // Without this copy the native image would keep its original pixels.
            managed.CopyIntoCli(image);

            return gamma;
        }
        

        /// <summary>
        /// Holds a managed copy of Width * Height contiguous 16-bit pixels. Marshal.Copy has no
        /// ushort[] overload, so the data passes through a short[]. Buffer.BlockCopy then
        /// reinterprets the same bits, in both directions.
        /// </summary>
        private class ManagedImage
        {
            public readonly ushort[] Data;
            public readonly int Width;
            public readonly int Height;

            public ManagedImage(Image2DUShortCli source)
            {
                Width = source.Width;
                Height = source.Height;
                
                var temp = new short[Width * Height];
                Marshal.Copy(source.ImageDataPtr, temp, 0, Width * Height);

                Data = new ushort[temp.Length];
                // The byte count is the element count times 2.
                Buffer.BlockCopy(temp, 0, Data, 0, Data.Length * sizeof(short));
            }

            public void CopyIntoCli(Image2DUShortCli target)
            {
                var temp = new short[Width * Height];
                Buffer.BlockCopy(Data, 0, temp, 0, temp.Length * sizeof(short));

                // Writes target.Width * target.Height elements, which matches the managed copy
                // only when target has the source's size.
                Marshal.Copy(temp, 0, target.ImageDataPtr, target.Width * target.Height);
            }
        }

        /// <summary>
        /// Scans [iLeft, iRight) x [iTop, iBottom) clipped to the image. An empty rectangle returns
        /// 65535.
        /// </summary>
        private static ushort FindAreaMin(ManagedImage image, int iLeft, int iTop, int iRight, int iBottom)
        {
            iTop = Math.Max(iTop, 0);
            iBottom = Math.Min(iBottom, image.Height);
            iLeft = Math.Max(iLeft, 0);
            iRight = Math.Min(iRight, image.Width);
            ushort iMin = 65535;
            for (int iY = iTop; iY < iBottom; iY++)
            {
                for (int iX = iLeft; iX < iRight; iX++)
                {
                    iMin = Math.Min(image.Data[iX + (iY * image.Width)], iMin);
                }
            }
            return iMin;

        }

        /// <summary>
        /// Returns 0 if the clipped rectangle is empty.
        /// </summary>
        private static ushort FindAreaMax(ManagedImage image, int iLeft, int iTop, int iRight, int iBottom)
        {
            iTop = Math.Max(iTop, 0);
            iBottom = Math.Min(iBottom, image.Height);
            iLeft = Math.Max(iLeft, 0);
            iRight = Math.Min(iRight, image.Width);

            ushort iMax = 0;
            for (int iY = iTop; iY < iBottom; iY++)
            {
                for (int iX = iLeft; iX < iRight; iX++)
                {
                    iMax = Math.Max(image.Data[iX + (iY * image.Width)], iMax);
                }
            }
            return iMax;
        }

        /// <summary>
        /// Sums bins iMinVal..iMaxVal inclusive, clipped to the array bounds.
        /// </summary>
        private static long GetAccumulatedQuantity(int[] histo, int iMinVal, int iMaxVal)
        {
            long iSum = 0L;
            for (int i = Math.Min(histo.Length, iMaxVal + 1), j = Math.Max(0, iMinVal); j < i; j++)
            {
                iSum += histo[j];
            }
            return iSum;
        }

        /// <summary>
        /// Entry i is (i / maxInputValue)^gamma * maxOutputValue, truncated. For example, 500 of
        /// 1000 with gamma 0.5 and an output maximum of 4095 gives about 0.7071 * 4095, stored as
        /// 2895.
        /// </summary>
        private static void ApplyGammaLut(ManagedImage image, ushort maxInputValue, double gamma, ushort maxOutputValue)
        {
            // LUT size is 1 greater than maximum input value as the value itself may be used as direct index (e.g. for minimum value = 0)
            int iSizeLut = maxInputValue + 1;
            var ushortLut = new ushort[iSizeLut];
            ushort apparentMax = maxInputValue;
            // Avoids 0/0. Every pixel clamps to index 0 and becomes half of maxOutputValue.
            if (maxInputValue == 0)
            {
                ushortLut[0] = (ushort)(maxOutputValue / 2);
            }
            else
            {
                for (int i = 0; i < iSizeLut; i++)
                {
                    float val;
                    if (i > apparentMax)
                    {
                       val = 1.0f;
                    }
                    else
                    {
                        val = (float)Math.Pow((i) / (float)(apparentMax), gamma);
                    }
                    if (val > 1.0)
                    {
                        val = 1.0f;
                    }
                    ushortLut[i] = (ushort)(val * maxOutputValue);
                }
            }
            for (int i = 0; i < image.Width * image.Height; i++)
            {
                int idx = image.Data[i];
                // Pixels above maxInputValue take the last entry, maxOutputValue.
                int clampedIdx = Math.Min(maxInputValue, idx);
                image.Data[i] = ushortLut[clampedIdx];
            }
        }

        /// <summary>
        /// Bins cover 0..maxValue; pixels above maxValue are not counted.
        /// </summary>
        private static int[] ComputeHistogram(ManagedImage image, int maxValue)
        {
            var histo = new int[maxValue + 1];
            int iSizeHisto = histo.Length;
            int numPoints = image.Width * image.Height;
            for (int i = 0; i < numPoints; i++)
            {
                ushort uIdx = image.Data[i];
                if (uIdx < iSizeHisto)
                {
                    histo[uIdx]++;
                }
            }
            return histo;
        }
    }
}
