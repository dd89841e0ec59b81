/*
 * Describes one finding on a medium: title, description, affected anatomic regions and when it was
 * created.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class FindingInfo
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string[] AnatomicRegions { get; set; }

        public DateTime CreationTimeStamp { get; set; }
    }
}
