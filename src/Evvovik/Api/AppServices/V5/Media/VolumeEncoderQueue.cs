/*
 * Runs encoding delegates one at a time per instance under a lock, forcing a garbage collection
 * after each.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Media
{
    public class VolumeEncoderQueue
    {
        public T Encode<T>(Func<T> funcDelegate)
        {
            lock (this)
            {
                // If the delegate throws, the collection is skipped and the lock is still
                // released.
                var result = funcDelegate();
                GC.Collect(); //for preventing from out of memory exception
                return result;
            }
        }
    }
}
