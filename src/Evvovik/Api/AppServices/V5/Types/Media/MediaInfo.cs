/*
 * Summarizes one stored medium: image number, id, container hash, name, creation time, descriptor,
 * X-ray flag, anatomic regions, findings, and URLs for its preview, its data and its acquisition
 * info. Both acquired-event classes carry it as their summary.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class MediaInfo
    {
        public int ImageNumber { get; set; }

        public Guid Id { get; set; }

        public long ContainerHash { get; set; }

        public string Name { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public DescriptorInfo Descriptor { get; set; }

        public bool IsXRay { get; set; }

        public string[] AnatomicRegions { get; set; }

        public FindingInfo[] Findings { get; set; }

        public string PreviewImageUrl { get; set; }

        public string Url { get; set; }

        public string AcquisitionInfoUrl { get; set; }
    }
}
