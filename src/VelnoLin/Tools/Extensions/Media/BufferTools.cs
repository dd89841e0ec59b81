using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Utilities for byte[] buffer marshaling.
    /// </summary>
    public static class BufferTools
    {
        /// <summary>
        /// Directions for a TStruct type to be marshaled from a byte[] buffer at a specific position.
        /// </summary>
        /// <typeparam name="TStruct">The type of the structure to be resolved from the buffer.</typeparam>
        /// <param name="buffer">The buffer to be read.</param>
        /// <param name="position">The position at which to marshal the structure from the provided byte buffer.</param>
        public static TStruct PtrToStructure<TStruct>(this byte[] buffer, int position)
        {
            // The buffer is pinned for the read, so the collector cannot move it while its address
            // is in use.
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                var ptr = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, position);

                return (TStruct)Marshal.PtrToStructure(ptr, typeof(TStruct));
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Marshals the provided <typeparamref name="TStruct"/> instance into a byte[] buffer by allocating it in the unamanaged context.
        /// </summary>
        /// <typeparam name="TStruct">The Type of struct to be marshaled.</typeparam>
        /// <param name="msg">The struct instance to be marshaled to a bte[] buffer.</param>
        public static byte[] StructureToPtr<TStruct>(this TStruct msg)
        {
            // The size is the marshaled size of the struct, which can differ from its managed
            // size.
            int size = Marshal.SizeOf(typeof(TStruct));
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            // The block is fresh from AllocHGlobal and holds no old contents to free.
            Marshal.StructureToPtr(msg, ptr, false);
            Marshal.Copy(ptr, arr, 0, size);
            // If the copy throws, this line is skipped and the unmanaged block leaks.
            Marshal.FreeHGlobal(ptr);
            return arr;
        }

        public static void SetImageOrientationToTopLeft(this byte[] pixels, RasterImageHeader header, ImageOrientation currentOrientation) {
            byte[] temp = null;

            if (currentOrientation != ImageOrientation.TopLeft) {
                // One stride-sized scratch row serves every flip, since both flips move at most
                // one row at a time.
                temp = temp ?? new byte[header.Stride];

                switch (currentOrientation) {
                    case ImageOrientation.TopRight:
                        FlipHorizontal(pixels, header, temp);
                        break;

                    // Bottom-right needs both mirrors; the order does not matter because each
                    // mirror is independent.
                    case ImageOrientation.BottomRight:
                        FlipHorizontal(pixels, header, temp);
                        FlipVertical(pixels, header, temp);
                        break;

                    case ImageOrientation.BottomLeft:
                        FlipVertical(pixels, header, temp);
                        break;
                }
            }
        }

        private static void FlipHorizontal(object pixels, object header, object temp) {
            for (int y = 0; y < ((RasterImageHeader)header).PixelHeight; y++) {
                // Counted in bits, so that formats of less than a byte per pixel step as well.
                int bitsPerPixel = ((RasterImageHeader)header).Format.BitsPerPixel;

                int index = y * ((RasterImageHeader)header).Stride;

                // Only the row's pixels are mirrored, not the stride padding after them.
                ReverseLine(pixels, y, ((RasterImageHeader)header).Stride, bitsPerPixel, ((RasterImageHeader)header).PixelWidth * bitsPerPixel, temp);

                // Each row is mirrored into the scratch row, then copied back over the original
                // row.
                Array.Copy((Array)temp, 0, (Array)pixels, index, ((RasterImageHeader)header).Stride);
            }
        }

        private static void ReverseLine(object pixels, int y, int stride, int bitsPerPixel, int lineLength, object temp) {
            int index = y * stride;
            int tempIndex = 0;
            // Offsets and lineLength count bits. Pixel at offset 0 lands at lineLength minus
            // bitsPerPixel; with 3 pixels of 32 bits, offsets 0, 32, 64 go to 64, 32, 0. The
            // padding up to the stride is copied as it is.
            int maxTempIndex = lineLength - bitsPerPixel;

            Array.Copy((Array)pixels, index, (Array)temp, 0, stride);

            while (true) {
                if (tempIndex >= lineLength) {
                    break;
                }

                if (bitsPerPixel % 8 == 0) {
                    Array.Copy((Array)pixels, index + tempIndex / 8, (Array)temp, (maxTempIndex - tempIndex) / 8, bitsPerPixel / 8);
                } else {
                    // A pixel of 1, 2 or 4 bits moves within the bytes; the first pixel of a byte
                    // sits in its highest bits.
                    int target = maxTempIndex - tempIndex, mask = (1 << bitsPerPixel) - 1;
                    int value = (((byte[])pixels)[index + tempIndex / 8] >> (8 - bitsPerPixel - tempIndex % 8)) & mask;
                    ((byte[])temp)[target / 8] = (byte)((((byte[])temp)[target / 8] & ~(mask << (8 - bitsPerPixel - target % 8))) | (value << (8 - bitsPerPixel - target % 8)));
                }

                tempIndex += bitsPerPixel;
            }
        }

        private static void FlipVertical(object pixels, object header, object temp) {
            int stride = ((RasterImageHeader)header).Stride;

            // Only half the rows are visited; for odd heights the middle row stays in place.
            for (int y = 0; y < ((RasterImageHeader)header).PixelHeight >> 1; y++) {
                int yindex0 = y * stride;
                // Counts from the end of the array, so the buffer must be exactly height times
                // stride for rows to pair correctly.
                int yindex1 = ((Array)pixels).Length - stride - yindex0;

                Array.Copy((Array)pixels, yindex0, (Array)temp, 0, stride);
                Array.Copy((Array)pixels, yindex1, (Array)pixels, yindex0, stride);
                Array.Copy((Array)temp, 0, (Array)pixels, yindex1, stride);
            }
        }

        /// <summary>
        /// Asserts the underlyng type of an <see cref="object"/> and throws a <see cref="FenterixInvalidArgumentException"/> if it is not the correct type.
        /// </summary>
        /// <typeparam name="T">The type that should be returned when the underlying type of the <see cref="object"/> is accurate.</typeparam>
        /// <param name="o">The object to assert the type of.</param>
        /// <param name="message">A message used in the <see cref="FenterixInvalidArgumentException"/> if the underlying type is of the incorrect type.</param>
        public static T AssertType<T>(this object o, string message)
            where T : class
        {
            var upcast = o as T;

            // A null input also fails this check and throws.
            if (upcast is null)
                throw new FenterixInvalidArgumentException(message);

            return upcast;
        }
    }
}
