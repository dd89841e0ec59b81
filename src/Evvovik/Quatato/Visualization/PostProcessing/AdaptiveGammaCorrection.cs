/*
 * Picks a gamma exponent for a 16-bit grayscale image and rewrites the image in place through a
 * gamma lookup table. CorrectGamma finds the brightest pixel in a central region and builds a
 * histogram up to that value. It leaves out bins below 10 and roughly the brightest tenth of
 * counts, then bisects gamma until the count-weighted mean of normalized brightness raised to
 * gamma lands near 0.25. ApplyGammaLut then maps every pixel to (value / regionMax)^gamma scaled
 * to absoluteMaxValue. All pixel access uses raw pointers from ImageDataPtr, indexed as x + y *
 * Width over Width * Height values.
 */
using System;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.PostProcessing
{
    public class AdaptiveGammaCorrection
    {
        /// <summary>
        /// Returns the gamma chosen by bisection, a midpoint strictly between 0.1 and 1.0, after
        /// overwriting the image with values in 0..absoluteMaxValue.
        /// </summary>
        public static double CorrectGamma(double defaultGamma, Image2DUShortCli image, ushort absoluteMaxValue)
        {
            double gamma = defaultGamma;

            // The measured region skips a quarter of the width on each side and 20 rows at top and
            // bottom. For example, an 800x600 image is measured over columns 200..599 and rows
            // 20..579. Images 40 rows high or less keep all their rows.
            var iLeft = image.Width / 4;
            var iTop = 20;
            if (image.Height <= 2 * iTop)
            {
                iTop = 0;
            }

            // The region minimum is only written to the console output. The region maximum is the
            // reference for normalization in the histogram, the bisection and the lookup table.
            ushort iMinVal = FindAreaMin(image, iLeft, iTop, image.Width - iLeft, image.Height - iTop);
            ushort iMaxVal = FindAreaMax(image, iLeft, iTop, image.Width - iLeft, image.Height - iTop);

            Console.WriteLine("Found min val:" + iMinVal + " max val: " + iMaxVal);

            // Pixels brighter than the region maximum can only lie outside the region, and they
            // are left out of the histogram.
            int[] histo = ComputeHistogram(image, iMaxVal);

            int i = iMaxVal;

            // Counts the pixels with values 10..iMaxVal. Bins below 10 are ignored here and in the
            // bisection.
            long iTotalHistoSum = GetAccumulatedQuantity(histo, 10, i);
            Console.WriteLine("Constrained 100 Count: " + iTotalHistoSum);

            long iAugend = iTotalHistoSum / 10L;
            long iHistoSum90Perc = iTotalHistoSum - iAugend;
            long iIterSum;
            // Walks down from the top bin, adding counts until at least a tenth of the total is
            // passed or i reaches 10. Because i drops after each add, it ends one below the last
            // bin added. With histo[1000] = 6000 and a total of 50000, one step runs and i ends at
            // 999.
            for (iIterSum = 0L; iIterSum < iAugend && i > 10; i--)
            {
                iIterSum += (i < histo.Length ? histo[i] : 0);
            }
            int iHistoLength90Perc = i;
            Console.WriteLine("Histo 100% Sum: " + iTotalHistoSum + " , Histo 90% Sum: " + iHistoSum90Perc + " , Histo 90% Sum index: " +
                              iHistoLength90Perc);

            int h = iHistoLength90Perc;
            // Weight total over bins 10..h, used to turn the weighted sum into a mean.
            long iHistoSum = 0L;
            for (int j = 10; j <= h; j++)
            {
                iHistoSum += histo[j];
            }
            // Bisection over gamma in [0.1, 1.0], with a first guess of 0.55. Normalized values
            // are at most 1, so a larger gamma darkens them. A mean above 0.25 therefore raises
            // the lower bound, and a mean below 0.25 lowers the upper bound. The search stops
            // within 0.0025 of the target or after 20 tries; an exact hit changes neither bound
            // but still breaks out.
            double iLowerBound = 0.1d;
            double iUpperBound = 1.0d;
            int iIt = 0;
            while (iIt++ < 20)
            {
                gamma = (iLowerBound + iUpperBound) / 2.0;
                double iAvgBrightness = 0.0;
                for (int j = 10; j <= h; j++)
                {
                    // Normalizes against the region maximum; the clamps keep the base of Math.Pow
                    // within [0, 1].
                    double dNormalized = j / (double)iMaxVal;
                    if (dNormalized < 0.0)
                    {
                        dNormalized = 0.0;
                    }
                    if (dNormalized > 1.0)
                    {
                        dNormalized = 1.0;
                    }
                    iAvgBrightness += (Math.Pow(dNormalized, gamma) * histo[j]);
                }
                iAvgBrightness /= iHistoSum;
                Console.WriteLine("Iter " + iIt + " Gamma: " + gamma + " AvgBrightness: " + iAvgBrightness);
                double dHalf = 0.25d;
                if (iAvgBrightness > dHalf)
                {
                    iLowerBound = gamma;
                }
                if (iAvgBrightness < dHalf)
                {
                    iUpperBound = gamma;
                }
                if (Math.Abs(iAvgBrightness - dHalf) < 0.0025)
                {
                    break;
                }
            }
            // The table is built against the region maximum, so every pixel at or above it maps to
            // absoluteMaxValue.
            ApplyGammaLut(image, iMaxVal, gamma, absoluteMaxValue);
            return gamma;
        }

        /// <summary>
        /// Scans the half-open rectangle [iLeft, iRight) x [iTop, iBottom) after clipping it to the
        /// image. An empty rectangle returns 65535.
        /// </summary>
        private static ushort FindAreaMin(Image2DUShortCli image, int iLeft, int iTop, int iRight, int iBottom)
        {
            iTop = Math.Max(iTop, 0);
            iBottom = Math.Min(iBottom, image.Height);
            iLeft = Math.Max(iLeft, 0);
            iRight = Math.Min(iRight, image.Width);
            unsafe
            {
                var pImgData = (ushort*)image.ImageDataPtr.ToPointer();
                ushort iMin = 65535;
                for (int iY = iTop; iY < iBottom; iY++)
                {
                    for (int iX = iLeft; iX < iRight; iX++)
                    {
                        // pImgData is a pointer to ushort and thus of type ushort*
                        // the indexing operator [] automatically dereferences the pointer
                        // Dereferencing is the operator * and its more explicitly used like this: *pImgData
                        // So *pImgData is equal to pImgData[0]
                        iMin = Math.Min(pImgData[iX + (iY * image.Width)], iMin);
                    }
                }
                return iMin;
            }
        }

        /// <summary>
        /// Uses the same clipping and half-open bounds as FindAreaMin. An empty rectangle returns
        /// 0.
        /// </summary>
        private static unsafe ushort FindAreaMax(Image2DUShortCli image, int iLeft, int iTop, int iRight, int iBottom)
        {
            iTop = Math.Max(iTop, 0);
            iBottom = Math.Min(iBottom, image.Height);
            iLeft = Math.Max(iLeft, 0);
            iRight = Math.Min(iRight, image.Width);
            var pImgData = (ushort*)image.ImageDataPtr.ToPointer();

            ushort iMax = 0;
            for (int iY = iTop; iY < iBottom; iY++)
            {
                for (int iX = iLeft; iX < iRight; iX++)
                {
                    iMax = Math.Max(pImgData[iX + (iY * image.Width)], iMax);
                }
            }
            return iMax;
        }

        /// <summary>
        /// Sums bins iMinVal..iMaxVal inclusive, with the range clipped to the array, so an iMaxVal
        /// past the end or a negative iMinVal does not throw.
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
        /// Builds one output per possible input value, then replaces each pixel with its entry.
        /// Example: maxInputValue 1000, gamma 0.5 and maxOutputValue 4095 give entry 250 = 0.5 *
        /// 4095, truncated to 2047.
        /// </summary>
        private static unsafe void ApplyGammaLut(Image2DUShortCli image, ushort maxInputValue, double gamma, ushort maxOutputValue)
        {
            // LUT size is 1 greater than maximum input value as the value itself may be used as direct index (e.g. for minimum value = 0)
            int iSizeLut = maxInputValue + 1;
            var ushortLut = new ushort[iSizeLut];
            ushort apparentMax = maxInputValue;
            ushort apparentMin = 0;
            // A zero maximum would divide by zero below. Every pixel clamps to index 0 and becomes
            // half of maxOutputValue.
            if (maxInputValue == 0)
            {
                ushortLut[0] = (ushort)(maxOutputValue / 2);
            }
            else
            {
                for (int i = 0; i < iSizeLut; i++)
                {
                    float val;
                    if (i < apparentMin)
                    {
                        val = 0.0f;
                    }
                    else if (i > apparentMax)
                    {
                        val = 1.0f;
                    }
                    else
                    {
                        val = (float)Math.Pow((i - apparentMin) / (float)(apparentMax - apparentMin), gamma);
                    }
                    if (val > 1.0)
                    {
                        val = 1.0f;
                    }
                    // val is at most 1, so the product stays within ushort range; the cast
                    // truncates.
                    ushortLut[i] = (ushort)(val * maxOutputValue);
                }
            }
            var imageData = (ushort*)image.ImageDataPtr.ToPointer();
            for (int i = 0; i < image.Width * image.Height; i++)
            {
                int idx = imageData[i];
                // Clamping keeps brighter pixels, such as those outside the measured region,
                // inside the table and maps them to the top entry.
                int clampedIdx = Math.Min(maxInputValue, idx);
                imageData[i] = ushortLut[clampedIdx];
            }
        }

        /// <summary>
        /// One bin per value 0..maxValue. Values above maxValue are dropped, not clamped.
        /// </summary>
        private static unsafe int[] ComputeHistogram(Image2DUShortCli image, int maxValue)
        {
            var histo = new int[maxValue + 1];
            int iSizeHisto = histo.Length;
            int numPoints = image.Width * image.Height;
            var pImgData = (ushort*)image.ImageDataPtr.ToPointer();
            for (int i = 0; i < numPoints; i++)
            {
                ushort uIdx = pImgData[i];
                if (uIdx < iSizeHisto)
                {
                    histo[uIdx]++;
                }
            }
            return histo;
        }
    }
}
