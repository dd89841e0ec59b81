#region Usings

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

#endregion Usings

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Represents a line in 3D space.
    /// </summary>
    public class Line3D
    {
        /// <summary>
        /// Gets or sets the color of the line.
        /// </summary>
        /// <value>The color.</value>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the end point of the line.
        /// </summary>
        /// <value>The end.</value>
        public Point3D End { get; set; }

        /// <summary>
        /// Gets or sets the start point of the line.
        /// </summary>
        /// <value>The start.</value>
        public Point3D Start { get; set; }
    }

    /// <summary>
    /// Represents a line in 2D space.
    /// </summary>
    public class Line2D
    {
        /// <summary>
        /// Gets or sets the end point of the line.
        /// </summary>
        /// <value>The end.</value>
        public Point End { get; set; }

        /// <summary>
        /// Gets or sets the start point of the line.
        /// </summary>
        /// <value>The start.</value>
        public Point Start { get; set; }
    }
}
