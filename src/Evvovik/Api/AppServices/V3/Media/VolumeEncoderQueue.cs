using System;

namespace Evvovik.Api.AppServices.V3.Media
{
    public class VolumeEncoderQueue
    {
        /// <summary>
        /// The lock on this instance runs encode jobs one at a time, and the forced collection
        /// after each job happens before the next job can start.
        /// </summary>
        public T Encode<T>(Func<T> del)
        {
            lock (this)
            {
                var result = del();

                GC.Collect();

                return result;
            }
        }
    }
}
