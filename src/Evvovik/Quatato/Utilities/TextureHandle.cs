/*
 * Immutable bundle of a source pixel rectangle and a destination buffer pointer with its row
 * stride, all fixed at construction and exposed read-only.
 */
using System;
using System.Windows;

namespace Evvovik.Quatato.Utilities
{
    public class TextureHandle
    {
        private readonly Int32Rect _srcRect;
        private readonly IntPtr _destBuffer;
        private readonly int _destBufferStride;

        /// <summary>
        /// Nothing is validated; the rectangle, pointer and stride are stored exactly as passed.
        /// </summary>
        public TextureHandle(Int32Rect srcRect, IntPtr destBuffer, int destBufferStride)
        {
            _srcRect = srcRect;
            _destBuffer = destBuffer;
            _destBufferStride = destBufferStride;
        }

        public int DestBufferStride
        {
            get { return _destBufferStride; }
        }

        public IntPtr DestBuffer
        {
            get { return _destBuffer; }
        }

        public Int32Rect SourceBufferRect
        {
            get { return _srcRect; }
        }
    }
}
