using System;
using System.IO;
using System.Runtime.InteropServices;
using Evvovik.Quatato.Visualization.PostProcessing;
using VelnoLin.Tools.CppCliLib;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The averaging of neighbouring slices that the 2D slice view applies (SceneModelVolume2DSlice with
    /// AverageThreeSlices), on images of the native imaging core.
    /// </summary>
    public class NativeImagingTests
    {
        [Fact]
        public void AveragingThreeSlicesWritesTheMeanIntoTheCentreSliceWithoutOverflow()
        {
            using (var centre = Image(3, 2, 10, 0, 65535, 7, 100, 1))
            using (var above = Image(3, 2, 20, 0, 65535, 8, 200, 1))
            using (var below = Image(3, 2, 60, 3, 1, 9, 300, 2))
            {
                SliceUtils.ComputeAverage(centre, above, below);

                Assert.Equal(new ushort[] { 30, 1, 43690, 8, 200, 1 }, Pixels(centre));
                Assert.Equal(new ushort[] { 20, 0, 65535, 8, 200, 1 }, Pixels(above));
            }
        }

        [Fact]
        public void AveragingSlicesOfDifferentSizesOrDisposedSlicesIsRefused()
        {
            using (var centre = Image(3, 2, 1, 2, 3, 4, 5, 6))
            using (var taller = Image(3, 3, 0, 0, 0, 0, 0, 0, 0, 0, 0))
            using (var other = Image(3, 2, 1, 2, 3, 4, 5, 6))
            {
                Assert.Throws<InvalidDataException>(() => SliceUtils.ComputeAverage(centre, taller, other));

                other.Dispose();
                Assert.Throws<InvalidDataException>(() => SliceUtils.ComputeAverage(centre, centre, other));
                Assert.Equal(new ushort[] { 1, 2, 3, 4, 5, 6 }, Pixels(centre));
            }
        }

        private static Image2DUShortCli Image(int width, int height, params int[] pixels)
        {
            var image = new Image2DUShortCli(width, height);
            var values = Array.ConvertAll(pixels, p => (short)(ushort)p);
            Marshal.Copy(values, 0, image.ImageDataPtr, values.Length);
            return image;
        }

        private static ushort[] Pixels(Image2DUShortCli image)
        {
            var values = new short[image.Width * image.Height];
            Marshal.Copy(image.ImageDataPtr, values, 0, values.Length);
            return Array.ConvertAll(values, v => (ushort)v);
        }
    }
}
