/*
 * Places media frames on the workspace from a viewset: its total size is scaled uniformly to fit
 * and centered, and each frame whose root Guid matches a view box gets that box's scaled position
 * and size. Frames with no matching box go to the origin, sized from the smallest box width or
 * height and their own aspect ratio. Any frame that lands exactly on an earlier placed frame's
 * position is pushed right in steps of 30. Without a viewset or view boxes, frames keep the
 * full-workspace adapted size from Layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Evvovik.Business.MediaDisplay.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Data.Dto.Viewsets;
using Size = System.Windows.Size;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;

#pragma warning disable 1591

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    public class ViewsetLayoutTemplate : IViewsetLayoutTemplate, ILightDeskLayoutTemplate
    {
        private const double OVERLAP_OFFSET = 30;
        private readonly ILogger _logger;

        public ViewsetLayoutTemplate(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        public ViewsetDto ViewsetDto { get; set; }

        public void Layout(IEnumerable<IMediaFrameModel> frameList, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size workspaceSize)
        {
            var frames = frameList as List<IMediaFrameModel> ?? frameList.ToList();

            foreach (var f in frames)
            {
                f.X = 0;
                f.Y = 0;
                f.Width = workspaceSize.Width;
                f.Height = workspaceSize.Height;
                // Every frame is first given the full workspace and adapted; PostAdaptionLayout
                // then overrides position and size only for frames that have a media root.
                f.Adapt(FrameAdaptMode.SetWidthToFitRoiARAndZoomToFitRoi);
            }

            PostAdaptionLayout(frames, workspaceSize);
        }

        private void PostAdaptionLayout(List<IMediaFrameModel> frames, Size workspaceSize)
        {
            _logger.DebugFormat("Start PostAdaptionLayout for Viewset with workspaceSize {0}.", workspaceSize);
            if (ViewsetDto != null && ViewsetDto.ViewBoxes.Any())
            {
                _logger.DebugFormat("PostAdaptionLayout Viewboxes: {0} - Frames to Layout: {1}.", ViewsetDto.ViewBoxes.Count, frames.Count());
                // Scaling Factor für alle
                double scale = 1;
                double sx = workspaceSize.Width / ViewsetDto.TotalSize.Width;
                double sy = workspaceSize.Height / ViewsetDto.TotalSize.Height;
                // Example: workspace 1000x500 and total size 400x400 give sx 2.5 and sy 1.25, so
                // scale 1.25, and the scaled 500x500 area is centered at offset (250, 0).
                scale = Math.Min(sx, sy);
                var offsetPoint = new Point((workspaceSize.Width - ViewsetDto.TotalSize.Width * scale) / 2, (workspaceSize.Height - ViewsetDto.TotalSize.Height * scale) / 2);

                // Jeweils per Viewbox muss zur Skalierung noch skaliert werden
                Size viewBoxSize = new Size(ViewsetDto.TotalSize.Width, ViewsetDto.TotalSize.Height);
                foreach (var vb in ViewsetDto.ViewBoxes)
                {
                    // Width and height minimums are taken separately, so they may come from
                    // different boxes, and neither exceeds the total size.
                    viewBoxSize.Width = Math.Min(viewBoxSize.Width, vb.Frame.Width);
                    viewBoxSize.Height = Math.Min(viewBoxSize.Height, vb.Frame.Height);
                }

                var processedFrames = new List<IMediaFrameModel>(frames.Count());
                foreach (var frame in frames)
                {
                    // Frames without a media root keep their adapted size and are not checked for
                    // overlap.
                    if (frame.MediaRoot != null)
                    {
                        // The first box with this image Guid wins.
                        var vBox = ViewsetDto.ViewBoxes.FirstOrDefault(vb => vb.AssociatedImageGuid == frame.MediaRoot.Guid);
                        if (vBox != null)
                        {
                            frame.X = vBox.Frame.X * scale +
                                      offsetPoint.X;
                            frame.Y = vBox.Frame.Y * scale +
                                      offsetPoint.Y;
                            frame.Width = vBox.Frame.Width * scale;
                            frame.Height = vBox.Frame.Height * scale;
                        }
                        else
                        {
                            frame.X = 0;
                            frame.Y = 0;
                            // A zero height gives ratio 1, which takes the width branch; a 300x100
                            // frame (ratio 3) with smallest box height 200 and scale 1.25 becomes
                            // 750x250.
                            var ratio = frame.Height > 0 ? frame.Width / frame.Height : 1;
                            if (ratio > 1)
                            {
                                // Scale Height
                                frame.Height = viewBoxSize.Height * scale;
                                frame.Width = viewBoxSize.Height * ratio * scale;
                            }
                            else
                            {
                                //Scale Width
                                frame.Width = viewBoxSize.Width * scale;
                                frame.Height = viewBoxSize.Width / ratio * scale;
                            }
                        } // No Viewbox

                        // Equals compares the doubles exactly, so only identical positions count
                        // as overlap; several box-less frames at the origin end up at X 0, 30, 60
                        // and so on, all at Y 0.
                        while (processedFrames.Any(f => Equals(f.X, frame.X) && Equals(f.Y, frame.Y)))
                        {
                            frame.X += OVERLAP_OFFSET;
                        }
                        processedFrames.Add(frame);
                    }
                }
            }
        }
    }
}
#pragma warning restore 1591
