/*
 * Extension on logical names that returns true when the name starts with "Viewset" in any letter
 * case, so "viewsetMain" matches; calling it on a null name throws NullReferenceException.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    public static class MediaDescriptorExtensions
    {
        public static bool IsViewset(this string logicalName)
        {
            return logicalName.StartsWith("Viewset", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
