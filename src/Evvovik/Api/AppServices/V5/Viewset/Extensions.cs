/*
 * Converts viewset templates and instances between the data DTOs and the V5 API types in both
 * directions. Outgoing conversions resolve each media descriptor by logical name through the
 * descriptor manager and add localized short and verbose names. Sensor orientation is an angle in
 * degrees on the data side and an enum on the API side, and anatomic regions go from a serialized
 * string to an array. Creation builds a new ViewsetDto, while an update changes the existing
 * ViewsetDto passed in and returns it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServices.V5.Types.Media;

namespace Evvovik.Api.AppServices.V5.Viewset
{
  internal static class Extensions
  {
    /// <summary>
    /// The culture is forwarded unchanged to both name lookups, including the default null.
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

    public static ViewsetTemplateInfo ToAppServiceDto(this ViewsetTemplateDto viewsetTemplateDto, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver descriptorNameResolver, CultureInfo descriptorNameCulture)
    {
      // Template viewboxes are sorted by OrderPosition first. Any viewbox whose conversion throws,
      // for example on an unsupported rotation angle, is written to the console and left out. The
      // result can therefore hold fewer viewboxes than the template.
      return new ViewsetTemplateInfo
      {
        DescriptorInfo = ToDescriptorInfo(viewsetTemplateDto.AssociatedMediaDescriptorName, mediaBaseDescriptorManager, descriptorNameResolver, descriptorNameCulture),
        Height = viewsetTemplateDto.TotalSize.Height,
        Width = viewsetTemplateDto.TotalSize.Width,
        Viewboxes = viewsetTemplateDto
                    .ViewBoxes.OrderBy(viewBoxDto => viewBoxDto.OrderPosition)
                    .Select(viewBoxDto =>
                            {
                              try
                              {
                                return viewBoxDto.ToAppServiceDto(mediaBaseDescriptorManager,
                                                                  descriptorNameResolver,
                                                                  descriptorNameCulture);
                              }
                              catch (Exception ex)
                              {
                                Console.WriteLine(ex);
                                return null;
                              }
                            })
                    .Where(viewboxTemplateInfo => viewboxTemplateInfo != null)
                    .ToArray()
      };
    }

    /// <summary>
    /// SensorRotation is mapped through the int? overload, so a null rotation becomes Landscape.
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
        DesiredMediaDescriptor = ToDescriptorInfo(viewBoxDto.MediaDescriptorLogicalName,
                                                  mediaBaseDescriptorManager,
                                                  mediaDescriptorNameResolver,
                                                  descriptorNameCulture),
        AnatomicRegions = ClassicRegionCollection.SafeDeserialize(viewBoxDto.AnatomicRegion).ToArray(),
        SensorOrientation = ToAppServiceDto(viewBoxDto.SensorRotation)
      };
    }

    /// <summary>
    /// Unlike the template path, instance viewboxes keep their stored order and are not wrapped in
    /// a catch, so one failing viewbox fails the whole conversion. A null ViewBoxes list yields an
    /// empty array.
    /// </summary>
    public static ViewsetInstanceInfo ToAppServiceDto(this ViewsetDto viewsetDto, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, CultureInfo descriptorNameCulture)
    {
      return new ViewsetInstanceInfo
      {
        Width = viewsetDto.TotalSize.Width,
        Height = viewsetDto.TotalSize.Height,
        DescriptorInfo = ToDescriptorInfo(viewsetDto.AssociatedMediaDescriptorName, mediaBaseDescriptorManager, mediaDescriptorNameResolver, descriptorNameCulture),
        Viewboxes = viewsetDto.ViewBoxes?.Select(x => x.ToViewboxInstanceInfo(mediaBaseDescriptorManager, mediaDescriptorNameResolver, descriptorNameCulture)).ToArray() ?? new ViewboxInstanceInfo[0]
      };
    }

    /// <summary>
    /// Guid.Empty is the stored marker for "no image" and is exposed as a null AssociatedImage.
    /// This is the inverse of the ?? Guid.Empty used on the way back in.
    /// </summary>
    private static ViewboxInstanceInfo ToViewboxInstanceInfo(this ViewBoxDto viewBoxDto, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, CultureInfo descriptorNameCulture)
    {
      return new ViewboxInstanceInfo
      {
        Width = viewBoxDto.Frame.Width,
        Height = viewBoxDto.Frame.Height,
        Left = viewBoxDto.Frame.X,
        Top = viewBoxDto.Frame.Y,
        OrderPosition = viewBoxDto.OrderPosition,
        SensorOrientation = viewBoxDto.SensorRotation.ToAppServiceDto(),
        AssociatedImage = viewBoxDto.AssociatedImageGuid == Guid.Empty
                            ? (Guid?)null
                            : viewBoxDto.AssociatedImageGuid,
        AnatomicRegions = ClassicRegionCollection.SafeDeserialize(viewBoxDto.AnatomicRegion).ToArray(),
        DesiredMediaDescriptor = ToDescriptorInfo(viewBoxDto.MediaDescriptorLogicalName, mediaBaseDescriptorManager, mediaDescriptorNameResolver, descriptorNameCulture)
      };
    }

    /// <summary>
    /// Order positions are not copied from the request; the ToFenterix overload numbers the
    /// viewboxes by their position in the list.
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
    /// Updated viewboxes are paired with the original ones by index, and the original list is
    /// replaced. For example, with three original viewboxes and two in the update, the result keeps
    /// the first two original DTOs with new image GUIDs, and the third is dropped. An update with
    /// more viewboxes than the original throws when indexing past the end.
    /// </summary>
    public static ViewsetDto ToFenterixType(this ViewsetInstanceUpdateInfo viewsetInstanceUpdateInfo, ViewsetDto originalViewsetInstance)
    {
      originalViewsetInstance.ViewBoxes = viewsetInstanceUpdateInfo
                                          .Viewboxes
                                          .Select((viewboxInstanceUpdateInfo, index) => MergeViewsetInstance(originalViewsetInstance.ViewBoxes[index], viewboxInstanceUpdateInfo))
                                          .ToList();
      return originalViewsetInstance;
    }

    /// <summary>
    /// Only the associated image is taken from the update; frame, order and regions stay as stored.
    /// A null image clears the link to Guid.Empty.
    /// </summary>
    private static ViewBoxDto MergeViewsetInstance(ViewBoxDto originalViewbox, ViewboxInstanceUpdateInfo updatedViewbox)
    {
      originalViewbox.AssociatedImageGuid = updatedViewbox.AssociatedImage ?? Guid.Empty;
      return originalViewbox;
    }

    /// <summary>
    /// OrderPosition is the 1-based index in the incoming sequence, so three viewboxes get 1, 2 and
    /// 3 whatever order values they carried. A missing descriptor gives a null logical name. Left
    /// and Top become the frame's X and Y.
    /// </summary>
    public static List<ViewBoxDto> ToFenterix(this IEnumerable<ViewboxInstanceInfo> viewboxInstanceInfos)
    {
      return viewboxInstanceInfos.Select(
        (viewBoxInstanceInfo, orderedPosition) =>
          new ViewBoxDto()
          {
            SensorRotation = viewBoxInstanceInfo.SensorOrientation.ToFenterix(),
            OrderPosition = orderedPosition + 1,
            AnatomicRegion = ClassicRegionCollection.SafeBuild(viewBoxInstanceInfo.AnatomicRegions).ToFdiCsv(),
            MediaDescriptorLogicalName = viewBoxInstanceInfo.DesiredMediaDescriptor?.LogicalName,
            AssociatedImageGuid = viewBoxInstanceInfo.AssociatedImage ?? Guid.Empty,
            Frame = new VelnoLin.Data.Dto.Viewsets.Rect()
            {
              Height = viewBoxInstanceInfo.Height,
              Width = viewBoxInstanceInfo.Width,
              X = viewBoxInstanceInfo.Left,
              Y = viewBoxInstanceInfo.Top
            }
          }).ToList();
    }

    /// <summary>
    /// Maps the enum to degrees, the inverse of the int? overload below. Any value outside the four
    /// named members throws.
    /// </summary>
    public static int ToFenterix(this IntraoralSensorOrientation intraoralSensorOrientation)
    {
      switch (intraoralSensorOrientation)
      {
      case IntraoralSensorOrientation.Landscape:
        return 0;
      case IntraoralSensorOrientation.Portrait:
        return 90;
      case IntraoralSensorOrientation.LandscapeRotated:
        return 180;
      case IntraoralSensorOrientation.PortraitRotated:
        return 270;
      default:
        throw new ArgumentOutOfRangeException(nameof(intraoralSensorOrientation), intraoralSensorOrientation, null);
      }
    }

    /// <summary>
    /// Produces DTOs that carry only OrderPosition, numbered from 1, and the image GUID. All other
    /// ViewBoxDto fields keep their defaults.
    /// </summary>
    public static List<ViewBoxDto> ToFenterix(this IEnumerable<ViewboxInstanceUpdateInfo> viewboxInstanceInfos)
    {
      return viewboxInstanceInfos.Select(
                                            (viewboxInstanceUpdateInfo, orderedPosition) =>
                                              new ViewBoxDto()
                                              {
                                                OrderPosition = orderedPosition + 1,
                                                AssociatedImageGuid = viewboxInstanceUpdateInfo.AssociatedImage ?? Guid.Empty
                                              })
                                         .ToList();
    }

    /// <summary>
    /// Every outgoing conversion resolves descriptors through this lookup, so the names returned
    /// depend on the culture passed down.
    /// </summary>
    private static DescriptorInfo ToDescriptorInfo(string logicalName, IMediaBaseDescriptorManager mediaBaseDescriptorManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, CultureInfo descriptorNameCulture)
    {
      return mediaBaseDescriptorManager.GetByLogicalName(logicalName).ToAppServiceDto(mediaDescriptorNameResolver, descriptorNameCulture);
    }

    /// <summary>
    /// Both null and 0 map to Landscape, so a null rotation written back through ToFenterix becomes
    /// 0. Any other angle, such as 45, throws.
    /// </summary>
    private static IntraoralSensorOrientation ToAppServiceDto(this int? orientationAngle)
    {
      switch (orientationAngle)
      {
      case null:
        return IntraoralSensorOrientation.Landscape;
      case 0:
        return IntraoralSensorOrientation.Landscape;
      case 90:
        return IntraoralSensorOrientation.Portrait;
      case 180:
        return IntraoralSensorOrientation.LandscapeRotated;
      case 270:
        return IntraoralSensorOrientation.PortraitRotated;
      default:
        throw new ArgumentOutOfRangeException(nameof(orientationAngle), orientationAngle, null);
      }
    }
  }
}
