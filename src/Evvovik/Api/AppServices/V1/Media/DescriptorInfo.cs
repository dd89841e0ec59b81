/*
 * Converts media summary containers and finding records into the plain response objects returned
 * by the version 1 app services. The container mapping loads the media's findings through the
 * finding data service and converts each one with the finding mapping. It then copies the media's
 * identity, descriptor and region data alongside a preview URL supplied by the caller.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable InconsistentNaming

namespace Evvovik.Api.AppServices.V1.Media
{
    internal static class Extensions
    {
        public static MediaInfo ToAppServiceDto(this IMediaSummaryContainer that, String previewImageUrl, IFindingDataService findingDataService)
        {
            // Findings are looked up by the numeric Info.Id, while the returned MediaInfo is
            // identified by Info.Guid, so both keys must belong to the same media.
            IList<FindingDto> findings = findingDataService.GetAllFindingsByMediaId(that.Info.Id, 0, 0, false);
            return new MediaInfo
            {
                Id = that.Info.Guid,
                ContainerHash = that.Info.Hash,
                Name = that.Info.Name,
                CreationTimeStamp = that.Info.CreationTimeStamp,
                Descriptor = new DescriptorInfo
                {
                    LogicalName = that.Info.MediaDescriptor.LogicalName,
                    ClassicTakeType = that.Info.MediaDescriptor.ClassicTakeType
                },
                IsXRay = that.Info.IsXRay,
                AnatomicRegions = that.Info.AnatomicRegions.ToArray(),
                Findings = findings.Select(it => it.ToAppServiceDto()).ToArray(),
                PreviewImageUrl = previewImageUrl
            };
        }

        public static FindingInfo ToAppServiceDto(this FindingDto that)
        {
            // AnatomicRegions is stored as one comma-separated string and must be non-null. It is
            // split, empty pieces are dropped and each piece is then trimmed, so "Jaw,
            // Sinus,,Teeth " becomes ["Jaw","Sinus","Teeth"]. A piece made only of spaces is kept
            // as an empty string, because trimming runs after the empty check.
            return new FindingInfo
            {
                Title = that.Title,
                Description = that.Description,
                CreationTimeStamp = that.CreationTimeStamp,
                AnatomicRegions =  that.AnatomicRegions.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(it => it.Trim()).ToArray()
            };
        }
    }

    public class DescriptorInfo
    {
        public String LogicalName { get; set; }
        public String ClassicTakeType { get; set; }
    }

    public class FindingInfo
    {
        // ReSharper disable once InconsistentNaming
        public String Title { get; set; }
        public String Description { get; set; }
        public String[] AnatomicRegions { get; set; }
        public DateTime CreationTimeStamp { get; set; }
    }

    public class MediaInfo
    {
        public Guid Id { get; set; }
        public long ContainerHash { get; set; }
        public String Name { get; set; }
        public DateTime CreationTimeStamp { get; set; }
        public DescriptorInfo Descriptor { get; set; }
        public Boolean IsXRay { get; set; }
        public String[] AnatomicRegions { get; set; }
        public FindingInfo[] Findings { get; set; }
        public String PreviewImageUrl { get; set; }
    }
}
