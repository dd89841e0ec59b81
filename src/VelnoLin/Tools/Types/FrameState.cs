using System.Windows;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Where a media frame stands and what it shows: its size and position, its zoom and its panning.
    /// </summary>
    public struct FrameState
    {
        /// <summary>
        /// A state whose size is not known yet: Size is <see cref="System.Windows.Size.Empty"/>.
        /// </summary>
        public static readonly FrameState Undefined = new FrameState(Size.Empty, new Point(), 1.0, new Vector());

        public FrameState(Size size, Point position, double zoom, Vector panning)
        {
            Size = size;
            Position = position;
            Zoom = zoom;
            Panning = panning;
        }

        public Size Size { get; }

        public Point Position { get; }

        public double Zoom { get; }

        public Vector Panning { get; set; }
    }
}
