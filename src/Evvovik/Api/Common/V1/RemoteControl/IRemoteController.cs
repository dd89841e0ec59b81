/*
 * Parameterless void commands grouped into frame handling, frame arrangement, zoom, rotation and
 * image filters; no command returns a result, so a caller has no return value or error code to
 * check.
 */
namespace Evvovik.Api.Common.V1.RemoteControl
{
    public interface IRemoteController
    {
        void ToggleMaximizeCurrentFrame();

        void CycleFrame();

        void CloseCurrentFrame();

        void CloseAllFrames();

        void ArrangeFramesSideBySide();

        void ArrangeFramesByToothState();

        void ArrangeFramesOverlapped();

        void ZoomIn();

        void ZoomOut();

        void RotateLeft();

        void RotateRight();

        void RotateHalfCircle();

        void AddContrastOptimizationFilter();

        void AddReliefFilter();

        void AddBlurFilter();

        void AddSharpenFilter();

        /// <summary>
        /// RemoveLastFilter and ResetFilter undo what the Add...Filter methods above apply; neither
        /// takes an argument naming the filter.
        /// </summary>
        void RemoveLastFilter();

        void ResetFilter();
    }
}
