/*
 * Snapshots a media frame's size, zoom, panning and position when the object is built, so those
 * values can later be written back.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using System.Windows;

namespace Evvovik.Business.MediaDisplay
{
    public class MaximizedFrameInfo
    {
        private readonly IMediaFrameModel _original;
        private readonly double _width;
        private readonly double _height;
        private readonly double _zoom;
        private readonly Vector _panning;
        private readonly double _x;
        private readonly double _y;

        public MaximizedFrameInfo(IMediaFrameModel original)
        {
            Assertion.NotNull(original, () => original);
            _original = original;
            _width = original.Width;
            _height = original.Height;
            _zoom = original.Zoom;
            _panning = original.Panning;
            _x = original.X;
            _y = original.Y;
        }

        /// <summary>
        /// Writes the saved values to the original frame first and then to the target, so both end
        /// with the captured size, zoom, panning and position.
        /// </summary>
        public void Restore(IMediaFrameModel target)
        {
            Restore_(_original);
            Restore_(target);
        }

        private void Restore_(IMediaFrameModel frame)
        {
            frame.Width = _width;
            frame.Height = _height;
            frame.Zoom = _zoom;
            frame.Panning = _panning;
            frame.X = _x;
            frame.Y = _y;
        }
    }
}
