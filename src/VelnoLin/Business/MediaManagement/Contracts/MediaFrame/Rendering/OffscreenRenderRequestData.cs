/*
 * Carries the inputs of an offscreen render of a frame: its state, a size limit, a scaling for
 * visual elements and an optional desired scene resolution. The shorter constructors default the
 * scaling to VisualScaling.Default and the resolution to null. ResultingSceneResolution gets a
 * value only through the copy constructor, which takes an existing request plus the resolution
 * actually reached.
 */
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;
using System.Windows;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering
{
    
    public sealed class OffscreenRenderRequestData
    {
        public OffscreenRenderRequestData(FrameState state, Size limitSize) : this(state, limitSize, VisualScaling.Default, null)
        {       
        }

        public OffscreenRenderRequestData(FrameState state, Size limitSize, double? desiredSceneResolution) : this(state, limitSize, VisualScaling.Default, desiredSceneResolution)
        {
        }

        public OffscreenRenderRequestData(FrameState state, Size limitSize, VisualScaling visualElementScalingFactor, double? desiredSceneResolution)
        {
            State = state;
            LimitSize = limitSize;
            VisualElementScaling = visualElementScalingFactor;
            DesiredSceneResolution = desiredSceneResolution;
        }

        /// <summary>
        /// Copies all four inputs of that unchanged and adds the resolution the render ended with,
        /// which here is never null.
        /// </summary>
        public OffscreenRenderRequestData(OffscreenRenderRequestData that, double resultingSceneResolution)
        {
            State = that.State;
            VisualElementScaling = that.VisualElementScaling;
            DesiredSceneResolution = that.DesiredSceneResolution;
            LimitSize = that.LimitSize;
            ResultingSceneResolution = resultingSceneResolution;
        }

        public FrameState State { get; private set; }
        public VisualScaling VisualElementScaling { get; private set; }
        public double? DesiredSceneResolution { get; private set; }
        public Size LimitSize { get; private set; }
        public double? ResultingSceneResolution { get; private set; }    
    }
}
