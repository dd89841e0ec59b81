/*
 * Modifies 16-bit slice images in place through raw pixel pointers: Scale multiplies pixels by a
 * factor, and ComputeAverage replaces the first slice with the per-pixel mean of three.
 */
using System.IO;
using VelnoLin.Tools.CppCliLib;
using System;

namespace Evvovik.Quatato.Visualization.PostProcessing
{
  public static class SliceUtils
  {
    public static unsafe void Scale(Image2DUShortCli image, float scalingFactor)
    {
      var pixel = (UInt16 *)image.ImageDataPtr.ToPointer();
      int pixelCount = image.Width * image.Height;

      // Pixels are multiplied as float and capped at 65535, so factor 2 turns 40000 into 65535
      // instead of wrapping.
      for (int i = 0; i < pixelCount; ++i)
        pixel[i] = (UInt16)Math.Min(UInt16.MaxValue, scalingFactor * pixel[i]);
    }

    public static unsafe void ComputeAverage(Image2DUShortCli slice, Image2DUShortCli slice2, Image2DUShortCli slice3)
    {
      // All three slices must share width, height and stride, otherwise InvalidDataException is
      // thrown.
      if(slice.Width != slice2.Width || slice.Width != slice3.Width
        || slice.Height != slice2.Height || slice.Height != slice3.Height
        || slice.Stride != slice2.Stride || slice.Stride != slice3.Stride)
        throw new InvalidDataException("must agree!");

      var slice_ptr = slice.ImageDataPtr;
      var slice2_ptr = slice2.ImageDataPtr;
      var slice3_ptr = slice3.ImageDataPtr;
      if(IntPtr.Zero == slice_ptr || IntPtr.Zero == slice2_ptr || IntPtr.Zero == slice3_ptr)
        throw new InvalidDataException("pointers must not be null, data already disposed?");

      var slices = (UInt16*)slice_ptr.ToPointer();
      var slices2 = (UInt16*)slice2_ptr.ToPointer();
      var slices3 = (UInt16*)slice3_ptr.ToPointer();

      int valueCount = slice.Width * slice.Height;
      for(int i = 0; i < valueCount; ++i)
      {
        var value1 = slices[i];
        var value2 = slices2[i];
        var value3 = slices3[i];

        // The int sum cannot overflow, and division truncates, so 65535, 65535 and 2 give 131072 /
        // 3 = 43690.
        ulong mean = (ulong)(value1 + value2 + value3) / 3UL;
        if(mean > UInt16.MaxValue)
          mean = UInt16.MaxValue;

        // Only the first slice is overwritten.
        slices[i] = (UInt16)mean;
      }
    }
  }
}
