/*
 * Lays out frames as a diagonal cascade: each frame is first sized to the whole workspace and
 * adapted to its region of interest, then shifted 30 units right and down per position in the
 * list. All frames are then scaled by one shared ratio that shrinks them until each fits from its
 * offset but never enlarges them. That ratio is raised again if needed so no frame drops below 140
 * in width or height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.MediaDisplay.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using System.Windows;

#pragma warning disable 1591

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    public class StackLayoutTemplate : IStackLayoutTemplate, ILightDeskLayoutTemplate
    {
        readonly Size _minimumSize = new Size(140, 140);

        public void Layout(IEnumerable<IMediaFrameModel> frameList, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, System.Windows.Size workspaceSize)
        {
            // A List argument is used as is; any other sequence is copied once.
            var frames = frameList as List<IMediaFrameModel> ?? frameList.ToList();

            foreach (var f in frames)
            {
                f.X = 0;
                f.Y = 0;
                f.Width = workspaceSize.Width;
                f.Height = workspaceSize.Height;
                f.Adapt(FrameAdaptMode.SetWidthToFitRoiARAndZoomToFitRoi);
            }

            PostAdaptionLayout(frames, workspaceSize);
        }


        private void PostAdaptionLayout(List<IMediaFrameModel> frames, System.Windows.Size workspaceSize)
        {
            #region Stack.

            int offset = 0;
            double adaptRatio = 1;
            double minAdaptRatio = 0;

            foreach (var frame in frames)
            {
                const double innerFrameOffset = 30;

                var xOffset = innerFrameOffset * offset;
                frame.X = xOffset;
                frame.Y = xOffset;

                var widthFitRatio = (workspaceSize.Width - xOffset) / frame.Width;
                var heightFitRatio = (workspaceSize.Height - xOffset) / frame.Height;

                // The ratio starts at 1, so it can only shrink. Example: workspace 800x600 and a
                // third frame of 800x400 at offset 60 give 740/800 = 0.925 and 540/400 = 1.35, so
                // 0.925.
                adaptRatio = Math.Min(adaptRatio, Math.Min(widthFitRatio, heightFitRatio));

                var minimumWidthRatio = _minimumSize.Width / frame.Width;
                var minimumHeightRatio = _minimumSize.Height / frame.Height;

                minAdaptRatio = Math.Max(minAdaptRatio, Math.Max(minimumWidthRatio, minimumHeightRatio));

                offset++;
            }

            // The minimum size wins over fitting; for the frame above, 140/400 = 0.35 is below
            // 0.925, so 0.925 stays and the frame becomes 740x370.
            adaptRatio = Math.Max(adaptRatio, minAdaptRatio);

            foreach (var frame in frames)
            {
                frame.Width = frame.Width * adaptRatio;
                frame.Height = frame.Height * adaptRatio;
            }

            #endregion
        }
    }
}
#pragma warning restore 1591
