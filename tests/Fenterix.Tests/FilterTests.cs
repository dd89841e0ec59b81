using System;
using System.Runtime.InteropServices;
using Evvovik.Business.Filters;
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
    }
}
