using System;
using System.Windows.Media;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// A Pen is an class that is able to describe the appeareance of graphical objects.
    /// </summary>
    public struct Pen : IEquatable<Pen>
    {
        private ArgbColor _color;
        private DashStyle _dashStyle;
        private double _thickness;

        /// <summary>
        /// Defaults are a solid dash style and a thickness of 1.
        /// </summary>
        public Pen(ArgbColor color) : this(color, DashStyles.Solid, 1)
        {}

        public Pen(Color color) : this(new ArgbColor(color), DashStyles.Solid, 1)
        {}

        public Pen(ArgbColor color, double thickness) : this(color, DashStyles.Solid, thickness)
        {}

        public Pen(Color color, double thickness) : this(new ArgbColor(color), DashStyles.Solid, thickness)
        {}

        public Pen(Color color, DashStyle dashStyle, double thickness) : this(new ArgbColor(color), dashStyle, thickness)
        {}

        public Pen(ArgbColor color, DashStyle dashStyle, double thickness)
        {
            _color = color;
            _dashStyle = dashStyle;
            _thickness = thickness;
        }

        /// <summary>
        /// Returns a value that controls the weight of a stroke. Higher values increase the stroke weight.
        /// </summary>
        public double Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }

        /// <summary>
        /// Returns a value that represents the color of a stroke.
        /// </summary>
        public ArgbColor Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// Returns a value that represents the dash style (pattern) of a stroke.
        /// </summary>
        public DashStyle DashStyle
        {
            get { return _dashStyle; }
            set { _dashStyle = value; }
        }

        public bool Equals(Pen other)
        {
            // Dash styles are compared by reference, so equal-looking DashStyle instances other
            // than the shared DashStyles values compare unequal; thickness needs an exact match.
            return Color.Equals(other.Color) && DashStyle == other.DashStyle && Thickness == other.Thickness;
        }
    }
}
