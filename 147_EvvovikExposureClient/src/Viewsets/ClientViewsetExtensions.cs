using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets
{
    /// <summary>
    /// What the client's viewset view models need beside the common viewset conversions: the sensor turned a quarter,
    /// and the floating image that follows the cursor while a box is dragged.
    /// </summary>
    public static class ClientViewsetExtensions
    {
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
                case SensorOrientation.Degree000: return SensorOrientation.Degree090;
                case SensorOrientation.Degree090: return SensorOrientation.Degree180;
                case SensorOrientation.Degree180: return SensorOrientation.Degree270;
                case SensorOrientation.Degree270: return SensorOrientation.Degree000;
                default: return sensorOrientation;
            }
        }

        public static SensorOrientation RotateCounterClockwise(SensorOrientation sensorOrientation)
        {
            switch (sensorOrientation)
            {
                case SensorOrientation.Degree000: return SensorOrientation.Degree270;
                case SensorOrientation.Degree090: return SensorOrientation.Degree000;
                case SensorOrientation.Degree180: return SensorOrientation.Degree090;
                case SensorOrientation.Degree270: return SensorOrientation.Degree180;
                default: return sensorOrientation;
            }
        }

        /// <summary>
        /// A borderless window, not yet shown, with the dragged box's image at the box's size on screen and turned as the
        /// sensor; the caller moves it with the cursor and closes it when the drag ends.
        /// </summary>
        public static Window CreateDragDropFeedbackItem(ViewsetItemView view, SensorOrientation sensorOrientation, ImageSource image)
        {
            var turned = sensorOrientation == SensorOrientation.Degree090 || sensorOrientation == SensorOrientation.Degree270;
            var width = view.ActualWidth * ViewsetDefinitions.DragAndDropFeedbackObjectAdditionalWidthScalingFactor;
            var height = view.ActualHeight * ViewsetDefinitions.DragAndDropFeedbackObjectAdditionalHeightScalingFactor;
            var content = new Image
            {
                Source = image,
                Stretch = Stretch.Uniform,
                Width = turned ? height : width,
                Height = turned ? width : height,
                LayoutTransform = new RotateTransform(90 * ((int)sensorOrientation - (int)SensorOrientation.Degree000))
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
