/*
 * Exception carrying only a message, with no extra data.
 */
using System;

namespace Evvovik.Api.Planning.V3.Runtime.Media
{
    public class MediaLockedException : Exception
    {
        public MediaLockedException(string message) : base(message)
        {
        }
    }
}
