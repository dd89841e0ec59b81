using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Controls.OpenMedia;

namespace Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget
{
    /// <summary>
    /// A medium selected in the open-media widget together with the frame it is shown in. The frame is held weakly,
    /// so the widget keeps no closed frame alive: <see cref="FrameReference.Target"/> is null once it is gone.
    /// </summary>
    public class SelectedMediaModelWithFrame : SelectedMediaModel
    {
        public SelectedMediaModelWithFrame(IMediaFrameModel mediaFrameModel, IMediaSummaryContainer mediaSummary)
            : base(mediaSummary)
        {
            MediaFrameModel = new FrameReference(mediaFrameModel);
        }

        public FrameReference MediaFrameModel { get; }

        /// <summary>
        /// Weak reference to the frame.
        /// </summary>
        public sealed class FrameReference
        {
            private readonly WeakReference<IMediaFrameModel> _frame;

            public FrameReference(IMediaFrameModel frame)
            {
                _frame = new WeakReference<IMediaFrameModel>(frame);
            }

            public IMediaFrameModel Target => _frame.TryGetTarget(out var frame) ? frame : null;
        }
    }
}
