/*
 * Converts viewset data in both directions between the platform DTOs and the V3 app-service types.
 * Outbound, templates and instances become info objects. Their descriptor fields are looked up by
 * logical name through the descriptor manager and named by the resolver in the given culture.
 * Anatomic regions are parsed from the stored text, and rotation angles become orientation enum
 * values. Inbound, creation info builds a new ViewsetDto with 1-based order positions. Update info
 * only overwrites the image GUIDs of an existing DTO's viewboxes, matched by index. An absent
 * image is null on the app-service side and Guid.Empty on the DTO side.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServices.V3.Types.Media;

namespace Evvovik.Api.AppServices.V3.Viewset
{
    internal static class Extensions
    {
        /// <summary>
        /// The culture is passed unchanged to both name lookups, so a null culture reaches the
        /// resolver as null.
        /// </summary>
        public static DescriptorInfo ToAppServiceDto(this IMediaBaseDescriptorModel mediaBaseDescriptorModel, IMediaDescriptorNameResolver mediaDescriptorNameResolver, CultureInfo culture = null)
        {
            return new DescriptorInfo
            {
                LogicalName = mediaBaseDescriptorModel.LogicalName,
                ClassicTakeType = mediaBaseDescriptorModel.ClassicTakeType,
                ShortName = mediaDescriptorNameResolver.ShortName(mediaBaseDescriptorModel, culture),
                VerboseName = mediaDescriptorNameResolver.VerboseName(mediaBaseDescriptorModel, culture)
            };
        }

        /// <summary>
        /// Viewboxes are sorted by OrderPosition before mapping. If converting one box throws, for
        /// example on a rotation of 45, the exception is written to the console and that box is
        /// dropped. The template is still returned with the remaining boxes. ViewBoxes itself is
        /// not null-checked here.
        /// </summary>
        public static ViewsetTemplateInfo ToAppServiceDto(this ViewsetTemplateDto viewsetTemplateDto, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver descriptorNameResolver, CultureInfo descriptorNameCulture)
        {
            return new ViewsetTemplateInfo
            {
                DescriptorInfo = ToDescriptorInfo(viewsetTemplateDto.AssociatedMediaDescriptorName, mediaBaseDescriptorManager, descriptorNameResolver, descriptorNameCulture),
                Height = viewsetTemplateDto.TotalSize.Height,
                Width = viewsetTemplateDto.TotalSize.Width,
                Viewboxes = viewsetTemplateDto.ViewBoxes.OrderBy(viewBoxDto => viewBoxDto.OrderPosition).Select(viewBoxDto =>
                {
                    try
                    {
                        return viewBoxDto.ToAppServiceDto(mediaBaseDescriptorManager, descriptorNameResolver, descriptorNameCulture);
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine(exc);
                        return null;
                    }
                }).Where(viewboxTemplateInfo => viewboxTemplateInfo != null).ToArray()
            };
        }

        /// <summary>
        /// Maps the frame's X and Y to Left and Top. Any exception from descriptor lookup, region
        /// parsing or rotation mapping propagates to the template mapper, which drops this box.
        /// </summary>
        private static ViewboxTemplateInfo ToAppServiceDto(this ViewBoxDto viewBoxDto, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, CultureInfo descriptorNameCulture)
        {
            return new ViewboxTemplateInfo
            {
                Width = viewBoxDto.Frame.Width,
                Height = viewBoxDto.Frame.Height,
                Left = viewBoxDto.Frame.X,
                Top = viewBoxDto.Frame.Y,
                OrderPosition = viewBoxDto.OrderPosition,
                DesiredMediaDescriptor = ToDescriptorInfo(viewBoxDto.MediaDescriptorLogicalName, mediaBaseDescriptorManager, mediaDescriptorNameResolver, descriptorNameCulture),
                AnatomicRegions = ClassicRegionCollection.SafeDeserialize(viewBoxDto.AnatomicRegion).ToArray(),
                SensorOrientation = viewBoxDto.SensorRotation.ToAppServiceDto()
            };
        }

        /// <summary>
        /// Unlike template mapping, this keeps the DTO's list order without sorting, and a null
        /// ViewBoxes yields an empty array. There is no per-box catch, so one invalid rotation
        /// angle makes the whole call throw.
        /// </summary>
        public static ViewsetInstanceInfo ToAppServiceDto(this ViewsetDto viewsetDto, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, CultureInfo descriptorNameCulture)
        {
            var viewsetInstanceInfo = new ViewsetInstanceInfo
            {
                Width = viewsetDto.TotalSize.Width,
                Height = viewsetDto.TotalSize.Height,
                DescriptorInfo = ToDescriptorInfo(viewsetDto.AssociatedMediaDescriptorName, mediaBaseDescriptorManager, mediaDescriptorNameResolver, descriptorNameCulture)
            };
            viewsetInstanceInfo.Viewboxes = viewsetDto.ViewBoxes?.Select(x => x.ToViewboxInstanceInfo(mediaBaseDescriptorManager, mediaDescriptorNameResolver, descriptorNameCulture)).ToArray() ?? new ViewboxInstanceInfo[0];
            return viewsetInstanceInfo;
        }

        private static ViewboxInstanceInfo ToViewboxInstanceInfo(this ViewBoxDto viewBoxDto, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, CultureInfo descriptorNameCulture)
        {
            // Guid.Empty on the DTO is reported as a null AssociatedImage.
            var viewboxInstanceInfo = new ViewboxInstanceInfo
            {
                Width = viewBoxDto.Frame.Width,
                Height = viewBoxDto.Frame.Height,
                Left = viewBoxDto.Frame.X,
                Top = viewBoxDto.Frame.Y,
                OrderPosition = viewBoxDto.OrderPosition,
                AssociatedImage = viewBoxDto.AssociatedImageGuid == Guid.Empty ? (Guid?) null : viewBoxDto.AssociatedImageGuid,
                SensorOrientation = viewBoxDto.SensorRotation.ToAppServiceDto(),
                AnatomicRegions = ClassicRegionCollection.SafeDeserialize(viewBoxDto.AnatomicRegion).ToArray()
            };
            viewboxInstanceInfo.DesiredMediaDescriptor = ToDescriptorInfo(viewBoxDto.MediaDescriptorLogicalName, mediaBaseDescriptorManager, mediaDescriptorNameResolver, descriptorNameCulture);
            return viewboxInstanceInfo;
        }

        /// <summary>
        /// The descriptor logical name is copied as is, without any lookup. Viewbox order positions
        /// are recomputed from list order by ToFenterix rather than taken from the input.
        /// </summary>
        public static ViewsetDto ToFenterixType(this ViewsetInstanceCreationInfo viewsetInstanceCreationInfo)
        {
            return new ViewsetDto
            {
                TotalSize = new Size
                {
                    Width = viewsetInstanceCreationInfo.Width,
                    Height = viewsetInstanceCreationInfo.Height
                },
                ViewBoxes = viewsetInstanceCreationInfo.Viewboxes.ToFenterix(),
                AssociatedMediaDescriptorName = viewsetInstanceCreationInfo.DescriptorLogicalName
            };
        }

        /// <summary>
        /// Mutates and returns the passed original. Update box i is paired with original box i, and
        /// only its image GUID changes. ToList finishes before the assignment, so indexing still
        /// reads the old list. If there are more update boxes than original ones, the index goes
        /// out of range. If there are fewer, the trailing originals are dropped: with 3 original
        /// boxes and 2 updates, the result holds 2 boxes.
        /// </summary>
        public static ViewsetDto ToFenterixType(this ViewsetInstanceUpdateInfo viewsetInstanceUpdateInfo, ViewsetDto originalViewsetInstance)
        {
            originalViewsetInstance.ViewBoxes = viewsetInstanceUpdateInfo.Viewboxes
                .Select((updatedViewbox, index) => MergeViewsetInstance(originalViewsetInstance.ViewBoxes[index], updatedViewbox))
                .ToList();

            return originalViewsetInstance;
        }

        private static ViewBoxDto MergeViewsetInstance(ViewBoxDto originalViewbox, ViewboxInstanceUpdateInfo updatedViewbox)
        {
            // A null image in the update clears the original's image to Guid.Empty.
            originalViewbox.AssociatedImageGuid = updatedViewbox.AssociatedImage ?? Guid.Empty;
            return originalViewbox;
        }

        /// <summary>
        /// Order positions come from enumeration order plus one, so the third element gets
        /// OrderPosition 3. Any incoming OrderPosition is ignored. A missing descriptor gives a
        /// null logical name. Regions are rebuilt and stored as text through ToFdiCsv.
        /// </summary>
        public static List<ViewBoxDto> ToFenterix(this IEnumerable<ViewboxInstanceInfo> viewboxInstanceInfos)
        {
            return viewboxInstanceInfos.Select((viewBoxInstanceInfo, orderedPosition) => 
                new ViewBoxDto
                {
                    AssociatedImageGuid = viewBoxInstanceInfo.AssociatedImage ?? Guid.Empty,
                    Frame = new Rect
                    {
                        Height = viewBoxInstanceInfo.Height,
                        Width = viewBoxInstanceInfo.Width,
                        X = viewBoxInstanceInfo.Left,
                        Y = viewBoxInstanceInfo.Top
                    },
                    SensorRotation = viewBoxInstanceInfo.SensorOrientation.ToFenterix(),
                    MediaDescriptorLogicalName = viewBoxInstanceInfo.DesiredMediaDescriptor?.LogicalName,
                    AnatomicRegion = ClassicRegionCollection.Build(viewBoxInstanceInfo.AnatomicRegions).ToFdiCsv(),
                    OrderPosition = orderedPosition + 1
                }).ToList();
        }

        /// <summary>
        /// This is the inverse of the angle-to-orientation mapping below. An enum value outside the
        /// four named cases throws.
        /// </summary>
        public static int ToFenterix(this IntraoralSensorOrientation intraoralSensorOrientation)
        {
            switch (intraoralSensorOrientation)
            {
                case IntraoralSensorOrientation.Zero:
                    return 0;
                case IntraoralSensorOrientation.Ninety:
                    return 90;
                case IntraoralSensorOrientation.OneEighty:
                    return 180;
                case IntraoralSensorOrientation.TwoSeventy:
                    return 270;
                default:
                    throw new ArgumentOutOfRangeException(nameof(intraoralSensorOrientation), intraoralSensorOrientation, null);
            }
        }

        /// <summary>
        /// Each box gets only an image GUID and a 1-based position. Frame, rotation, descriptor
        /// name and regions keep their defaults.
        /// </summary>
        public static List<ViewBoxDto> ToFenterix(this IEnumerable<ViewboxInstanceUpdateInfo> viewboxInstanceInfos)
        {
            return viewboxInstanceInfos.Select((it, orderedPosition) => 
                new ViewBoxDto
                {
                    AssociatedImageGuid = it.AssociatedImage ?? Guid.Empty,
                    OrderPosition = orderedPosition + 1
                }).ToList();
        }

        /// <summary>
        /// Shared by template, viewbox and instance mapping. It fetches the descriptor model by
        /// logical name and converts it, naming it in the given culture.
        /// </summary>
        private static DescriptorInfo ToDescriptorInfo(string logicalName, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, CultureInfo descriptorNameCulture)
        {
            return mediaBaseDescriptorManager.GetByLogicalName(logicalName).ToAppServiceDto(mediaDescriptorNameResolver, descriptorNameCulture);
        }

        /// <summary>
        /// A null angle is treated like 0. Any other value, such as 45 or -90, throws
        /// ArgumentOutOfRangeException. Template mapping catches this per box, but instance mapping
        /// does not.
        /// </summary>
        private static IntraoralSensorOrientation ToAppServiceDto(this int? orientationAngle)
        {
            switch (orientationAngle)
            {
                case null:
                    return IntraoralSensorOrientation.Zero;
                case 0:
                    return IntraoralSensorOrientation.Zero;
                case 90:
                    return IntraoralSensorOrientation.Ninety;
                case 180:
                    return IntraoralSensorOrientation.OneEighty;
                case 270:
                    return IntraoralSensorOrientation.TwoSeventy;
                default:
                    throw new ArgumentOutOfRangeException(nameof(orientationAngle), orientationAngle, null);
            }
        }
    }
}
