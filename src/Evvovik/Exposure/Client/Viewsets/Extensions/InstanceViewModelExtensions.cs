using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Exposure.Client.Viewsets.ViewModels;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets.Extensions
{
    /// <summary>
    /// A stored viewset as the instance that the client shows and edits, and back.
    /// </summary>
    public static class InstanceViewModelExtensions
    {
        /// <summary>
        /// The viewset with an item for each of its boxes; a box holds the image of its associated image or scan as the
        /// render strategy draws it, none for an empty box. A box may grow up to the viewset's total size.
        /// </summary>
        public static IInstanceViewModel GetInstanceFromData(this ViewsetDto viewsetDto, IViewboxRenderStrategy viewboxRenderStrategy)
        {
            var totalSize = viewsetDto.TotalSize.TransformSize();
            var items = ((IEnumerable<ViewBoxDto>)viewsetDto.ViewBoxes ?? Enumerable.Empty<ViewBoxDto>())
                .Select(viewBoxDto => (IInstanceItemViewModel)new InstanceItemViewModel(
                    viewBoxDto.MediaDescriptorLogicalName,
                    viewBoxDto.SensorRotation.TransformSensorOrientation(),
                    viewBoxDto.Frame.TransformRectangle(),
                    viewBoxDto.OrderPosition,
                    viewBoxDto.AssociatedImageGuid,
                    Guid.Empty == viewBoxDto.AssociatedImageGuid ? null : viewboxRenderStrategy.Render(viewBoxDto.AssociatedImageGuid),
                    totalSize,
                    ClassicRegionCollection.SafeDeserialize(viewBoxDto.AnatomicRegion)
                        .Select(item => AnatomicRegion.CreateFromString(item, SettingsAdapter.IsDentalChartFdi))))
                .ToList();

            return new InstanceViewModel(viewsetDto.AssociatedMediaDescriptorName, totalSize, items, null);
        }

        /// <summary>
        /// The instance as a viewset to store: each box with its frame, sensor rotation, image and regions, in the
        /// instance's total size.
        /// </summary>
        public static ViewsetDto TransformInstanceBack(this IInstanceViewModel instanceViewModel)
        {
            return new ViewsetDto
            {
                AssociatedMediaDescriptorName = instanceViewModel.AssociatedMediaDescriptorName,
                TotalSize = instanceViewModel.TotalSize.TransformSizeBack(),
                ViewBoxes = instanceViewModel.ViewsetItems.Select(item => new ViewBoxDto
                {
                    MediaDescriptorLogicalName = item.MediaDescriptorLogicalName,
                    SensorRotation = item.SensorOrientation.TransformSensorOrientationBack(),
                    Frame = item.Frame.TransformRectangleBack(),
                    OrderPosition = item.OrderPosition,
                    AssociatedImageGuid = item.ImageGuid,
                    AnatomicRegion = item.AnatomicRegions.ToClassicRegionCollection().Serialize()
                }).ToList()
            };
        }

    }
}
