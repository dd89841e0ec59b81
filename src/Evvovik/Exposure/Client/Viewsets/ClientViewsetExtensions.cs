using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Client.Viewsets.ViewModels;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets
{
    /// <summary>
    /// What the client's viewset view models need beside the common viewset conversions: a stored template as the
    /// editor's template and back, the sensor turned a quarter, and the floating image that follows the cursor while a
    /// box is dragged.
    /// </summary>
    public static class ClientViewsetExtensions
    {
        /// <summary>
        /// The stored template as the editor shows it: its boxes as template items, its name and description those of
        /// its media descriptor in the current UI culture (the descriptor's logical name where it has none), and the
        /// descriptor's big icon.
        /// </summary>
        public static ITemplateViewModel TransformTemplate(this ViewsetTemplateDto templateDto, IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager, IImageRepository imageRepository)
        {
            var totalSize = templateDto.TotalSize.TransformSize();
            var items = (templateDto.ViewBoxes ?? Enumerable.Empty<ViewBoxDto>())
                .Select(viewBoxDto => (ITemplateItemViewModel)new TemplateItemViewModel(
                    viewBoxDto.MediaDescriptorLogicalName,
                    viewBoxDto.SensorRotation.TransformSensorOrientation(),
                    viewBoxDto.Frame.TransformRectangle(),
                    viewBoxDto.OrderPosition,
                    totalSize,
                    ClassicRegionCollection.SafeDeserialize(viewBoxDto.AnatomicRegion)
                        .Select(item => AnatomicRegion.CreateFromString(item, SettingsAdapter.IsDentalChartFdi))))
                .ToList();
            var descriptor = mediaBaseDescriptorManager.TryGetByLogicalName(templateDto.AssociatedMediaDescriptorName);
            var icon = descriptor == null ? null : imageRepository.TryGetBigDescriptorIcon(descriptor);
            icon?.Freeze();

            var template = new TemplateViewModel(templateDto.AssociatedMediaDescriptorName, totalSize, items, icon,
                descriptor == null ? templateDto.AssociatedMediaDescriptorName : mediaDescriptorNameResolver.ShortName(descriptor, CultureInfo.CurrentUICulture),
                descriptor == null ? string.Empty : mediaDescriptorNameResolver.VerboseName(descriptor, CultureInfo.CurrentUICulture),
                templateDto.IsSystemTemplate)
            {
                CreationTimeStamp = templateDto.CreationTimeStamp,
                LastUsageTimeStamp = templateDto.LastUsageTimeStamp
            };
            template.ResetModifiedFlags();
            return template;
        }

        /// <summary>
        /// The editor's template as a template to store: each item as a box with its frame, sensor rotation and
        /// regions, and the name and description as the localization of the current UI culture.
        /// </summary>
        public static ViewsetTemplateDto TransformTemplateBack(this ITemplateViewModel templateViewModel)
        {
            return new ViewsetTemplateDto
            {
                AssociatedMediaDescriptorName = templateViewModel.AssociatedMediaDescriptorName,
                CreationTimeStamp = templateViewModel.CreationTimeStamp,
                LastUsageTimeStamp = templateViewModel.LastUsageTimeStamp,
                TotalSize = templateViewModel.TotalSize.TransformSizeBack(),
                IsSystemTemplate = templateViewModel.IsSystemTemplate,
                ViewBoxes = templateViewModel.ViewsetItems.Select(item => new ViewBoxDto
                {
                    MediaDescriptorLogicalName = item.MediaDescriptorLogicalName,
                    SensorRotation = item.SensorOrientation.TransformSensorOrientationBack(),
                    Frame = item.Frame.TransformRectangleBack(),
                    OrderPosition = item.OrderPosition,
                    AnatomicRegion = item.AnatomicRegions.ToClassicRegionCollection().Serialize()
                }).ToList(),
                DescriptorLocalizations = new List<DescriptorLocalizationDto>
                {
                    new DescriptorLocalizationDto { Culture = CultureInfo.CurrentUICulture.Name, ShortName = templateViewModel.Name, VerboseName = templateViewModel.Description }
                }
            };
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NativePoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetNativeMousePosition(ref NativePoint point);

        /// <summary>
        /// A quarter turn clockwise: 0, 90, 180, 270 degrees and round again. An undefined orientation stays.
        /// </summary>
        public static SensorOrientation RotateClockwise(SensorOrientation sensorOrientation)
        {
            switch (sensorOrientation)
            {
                case SensorOrientation.VerticalBottom: return SensorOrientation.HorizontalLeft;
                case SensorOrientation.HorizontalLeft: return SensorOrientation.VerticalTop;
                case SensorOrientation.VerticalTop: return SensorOrientation.HorizontalRight;
                case SensorOrientation.HorizontalRight: return SensorOrientation.VerticalBottom;
                default: return sensorOrientation;
            }
        }

        public static SensorOrientation RotateCounterClockwise(SensorOrientation sensorOrientation)
        {
            switch (sensorOrientation)
            {
                case SensorOrientation.VerticalBottom: return SensorOrientation.HorizontalRight;
                case SensorOrientation.HorizontalLeft: return SensorOrientation.VerticalBottom;
                case SensorOrientation.VerticalTop: return SensorOrientation.HorizontalLeft;
                case SensorOrientation.HorizontalRight: return SensorOrientation.VerticalTop;
                default: return sensorOrientation;
            }
        }

        /// <summary>
        /// A borderless window, not yet shown, with the dragged box's image at the box's size on screen and turned as the
        /// sensor; the caller moves it with the cursor and closes it when the drag ends.
        /// </summary>
        public static Window CreateDragDropFeedbackItem(ViewsetItemView view, SensorOrientation sensorOrientation, ImageSource image)
        {
            var turned = sensorOrientation == SensorOrientation.HorizontalLeft || sensorOrientation == SensorOrientation.HorizontalRight;
            var width = view.ActualWidth * ViewsetDefinitions.DragAndDropFeedbackObjectAdditionalWidthScalingFactor;
            var height = view.ActualHeight * ViewsetDefinitions.DragAndDropFeedbackObjectAdditionalHeightScalingFactor;
            var content = new Image
            {
                Source = image,
                Stretch = Stretch.Uniform,
                Width = turned ? height : width,
                Height = turned ? width : height,
                LayoutTransform = new RotateTransform(90 * ((int)sensorOrientation - (int)SensorOrientation.VerticalBottom))
            };

            return new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                IsHitTestVisible = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                Opacity = ViewsetDefinitions.DragAndDropFeedbackObjectOpacity,
                Content = content
            };
        }
    }
}
