/*
 * Wraps a byte array so it can be pinned in memory and handed to native code by address. Pin must
 * come before GetPointer, and Unpin or Dispose releases the pin.
 */
using System;
using System.Runtime.InteropServices;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    internal class PinableChunk : IDisposable
    {
        private byte[] _data;
        /// <summary>
        /// Stays unallocated until Pin, and its IsAllocated flag is what each method checks.
        /// </summary>
        private GCHandle _handle;

        // To detect redundant calls
        private bool disposedValue;

        public PinableChunk(byte[] data)
        {
            _data = data;
        }

        /// <summary>
        /// Pinning stops the garbage collector from moving the array. Calling Pin twice without
        /// Unpin trips the assertion.
        /// </summary>
        public void Pin()
        {
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(!_handle.IsAllocated, "_handle is allocated");
            _handle = GCHandle.Alloc(_data, GCHandleType.Pinned);
        }

        public void Unpin()
        {
            if (_handle.IsAllocated)
            {
                VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(_handle.IsAllocated, "_handle is not allocated");
                _handle.Free();
            }
        }

        /// <summary>
        /// The address is only valid while pinned, because after Unpin the array may move.
        /// </summary>
        public IntPtr GetPointer()
        {
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(_handle.IsAllocated, "_handle is not allocated");
            return _handle.AddrOfPinnedObject();
        }

        public byte[] GetBuffer() => _data;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Frees a pin that is still held. A repeat Dispose does nothing because
                // disposedValue is already set.
                if (_handle.IsAllocated)
                {
                    _handle.Free();
                    _data = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
