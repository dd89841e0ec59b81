using System;
using System.Linq;
using System.Runtime.InteropServices;
using Evvovik.Business.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Fenterix.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// The noise reduction filter as the view applies it: input and output are one 8-bit grey
        /// buffer, and a single bright pixel in a dark field is taken out.
        /// </summary>
        [Fact]
        public void NoiseReductionRemovesASingleBrightPixelInPlace()
        {
            var pixels = new byte[25];
            pixels[12] = 255;
            var buffer = Marshal.AllocHGlobal(pixels.Length);
            try
            {
                Marshal.Copy(pixels, 0, buffer, pixels.Length);
                var filter = new MedianFilter();
                filter.SetInput(new FilterData2D { Data = buffer, Width = 5, Height = 5, Stride = 5, Format = PixelColorFormat.Gray8, MaxGrayValue = 255 });
                filter.SetOutput(new FilterData2D { Data = buffer, Width = 5, Height = 5, Stride = 5, MaxGrayValue = 255 });

                filter.Apply();

                Marshal.Copy(buffer, pixels, 0, pixels.Length);
                Assert.Equal(0, pixels[12]);

                var other = new MedianFilter();
                other.SetInput(new FilterData2D { Data = buffer, Width = 5, Height = 5, Stride = 5, Format = PixelColorFormat.Gray8 });
                other.SetOutput(new FilterData2D { Data = IntPtr.Zero, Width = 5, Height = 5, Stride = 5 });
                Assert.Throws<Exception>(() => other.Apply());
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    

        /// <summary>
        /// Runs a filter of the widgets in place on an 8-bit grey image of the given pixels, as the view applies it.
        /// </summary>
        private static byte[] ApplyInPlace(FilterBase<IFilterData2D> filter, byte[] pixels, uint width)
        {
            var height = (uint)pixels.Length / width;
            var buffer = Marshal.AllocHGlobal(pixels.Length);
            try
            {
                Marshal.Copy(pixels, 0, buffer, pixels.Length);
                filter.SetInput(new FilterData2D { Data = buffer, Width = width, Height = height, Stride = width, Format = PixelColorFormat.Gray8, MaxGrayValue = 255 });
                filter.SetOutput(new FilterData2D { Data = buffer, Width = width, Height = height, Stride = width, MaxGrayValue = 255 });
                filter.Apply();
                var result = new byte[pixels.Length];
                Marshal.Copy(buffer, result, 0, result.Length);
                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Sharpen (unsharp mask, sigma 1 pixel, amount 1): across a step from 100 to 150 the pixel beside the edge on
        /// the dark side gets darker and the one on the bright side brighter (100 - 50 x 0.30, the share of the
        /// Gaussian that reaches over the edge); pixels beyond its reach stay. A threshold above the mask leaves all.
        /// </summary>
        [Fact]
        public void UnsharpMaskOvershootsBothSidesOfAnEdge()
        {
            var pixels = new byte[8 * 8];
            for (var i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)(i % 8 < 4 ? 100 : 150);

            var sharpened = ApplyInPlace(new UnsharpFilter(new UnsharpFilterParameters(0, 1000, 0, 1000, 0)), pixels, 8);

            Assert.Equal(new byte[] { 100, 100, 97, 85, 165, 153, 150, 150 }, sharpened.Skip(24).Take(8).ToArray());
            Assert.Equal(pixels, ApplyInPlace(new UnsharpFilter(new UnsharpFilterParameters(0, 1000, 0, 1000, 20)), pixels, 8));
        }

        /// <summary>
        /// Optimize contrast (CLAHE): a low-contrast checkerboard of 100 and 104 gets a wider contrast in every tile,
        /// each grey value mapped to one new value, but clipped far below a plain histogram equalisation (which
        /// would map the two values to 128 and 255).
        /// </summary>
        [Fact]
        public void ClaheRaisesLowContrastWithinTheClipLimit()
        {
            var pixels = new byte[64 * 64];
            for (var i = 0; i < pixels.Length; i++)
                pixels[i] = (byte)((i % 64 + i / 64) % 2 == 0 ? 100 : 104);

            var equalised = ApplyInPlace(new CLAHEFilter(), pixels, 64);

            var dark = equalised.Where((p, i) => pixels[i] == 100).Distinct().Single();
            var bright = equalised.Where((p, i) => pixels[i] == 104).Distinct().Single();
            Assert.InRange(bright - dark, 5, 30);
            Assert.InRange((int)dark, 95, 105);
        }
    }
}
