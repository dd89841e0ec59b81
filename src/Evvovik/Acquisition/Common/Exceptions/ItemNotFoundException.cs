using System;

namespace Evvovik.Acquisition.Common.Exceptions
{
    /// <summary>
    /// Thrown when a looked-up item, such as a device type's plug-in or a hardware set, does not
    /// exist.
    /// </summary>
    [Serializable]
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string message)
            : base(message)
        {
        }
    }
}
