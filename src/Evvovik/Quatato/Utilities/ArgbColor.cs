using System;
using System.Windows.Media;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// Argb colors will be useful for every color you see in a graphical user interface
    /// </summary>
    public struct ArgbColor : IEquatable<ArgbColor>
    {
        /// <summary>
        /// Gets or sets the alpha channel of the color.
        /// </summary>
        /// <value>
        /// alpha value between 0 and 255
        /// </value>
        public byte A;

        /// <summary>
        /// Gets or sets the blue channel of the color.
        /// </summary>
        /// <value>
        /// blue value between 0 and 255
        /// </value>
        public byte B;

        /// <summary>
        /// Gets or sets the green channel of the color.
        /// </summary>
        /// <value>
        /// green value between 0 and 255
        /// </value>
        public byte G;

        /// <summary>
        /// Gets or sets the red channel of the color.
        /// </summary>
        /// <value>
        /// red value between 0 and 255
        /// </value>
        public byte R;

        /// <summary>
        /// Gets or sets the Alpha component.
        /// </summary>
        /// <value>
        /// Alpha value between 0 and 255. Decimal places will be ignored
        /// </value>
        public float Af
        {
            // Fractions are truncated when setting the byte, not rounded; values outside 0..255
            // are not clamped.
            get { return A; }
            set { A = (byte) value; }
        }

        /// <summary>
        /// Gets or sets the Blue component.
        /// </summary>
        /// <value>
        /// Blue value between 0 and 255. Decimal places will be ignored
        /// </value>
        public float Bf
        {
            get { return B; }
            set { B = (byte) value; }
        }

        /// <summary>
        /// Gets or sets the Green component.
        /// </summary>
        /// <value>
        /// Green value between 0 and 255. Decimal places will be ignored
        /// </value>
        public float Gf
        {
            get { return G; }
            set { G = (byte) value; }
        }

        /// <summary>
        /// Gets or sets the Red component.
        /// </summary>
        /// <value>
        /// Red value between 0 and 255. Decimal places will be ignored
        /// </value>
        public float Rf
        {
            get { return R; }
            set { R = (byte) value; }
        }

        /// <summary>
        /// Characterize the color
        /// </summary>
        /// <param name="a">alpha component in [0-255]</param>
        /// <param name="r">red component in [0-255]</param>
        /// <param name="g">green component in [0-255]</param>
        /// <param name="b">blue component in [0-255]</param>
        public ArgbColor(byte a, byte r, byte g, byte b)
        {
            // Argument order is a, r, g, b, matching Color.FromArgb and FromUInt; the fields
            // themselves are declared in A, B, G, R order.
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public ArgbColor(Color col)
        {
            A = col.A;
            R = col.R;
            G = col.G;
            B = col.B;
        }

        /// <summary>
        /// Each component is truncated toward zero by the byte cast, so 127.9f becomes 127; there
        /// is no range clamping.
        /// </summary>
        public ArgbColor(float a, float r, float g, float b)
        {
            A = (byte) a;
            R = (byte) r;
            G = (byte) g;
            B = (byte) b;
        }

        /// <summary>
        /// Explicit because it leaves the value-type wrapper for a WPF Color; all four channels
        /// carry over unchanged.
        /// </summary>
        public static explicit operator Color(ArgbColor col)
        {
            return Color.FromArgb(col.A, col.R, col.G, col.B);
        }

        /// <summary>
        /// Creates an ArgbColor from a 32 bit unsigned integer.
        /// </summary>
        /// <param name="color">The unsigned integer color value.</param>
        /// <returns>The corresponding ArgbColor</returns>
        public static ArgbColor FromUInt(uint color)
        {
            // Expects 0xAARRGGBB layout: 0x80FF0000 gives A=128, R=255, G=0, B=0.
            return new ArgbColor(
                (byte) ((color >> 24) & 0xFF),
                (byte) ((color >> 16) & 0xFF),
                (byte) ((color >> 8) & 0xFF),
                (byte) (color & 0xFF));
        }

        public override string ToString()
        {
            // Same AARRGGBB order as FromUInt, so half-transparent red prints as "#80FF0000".
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }

        /// <summary>
        /// Equality is channel by channel; two colours differing only in alpha are unequal.
        /// </summary>
        public bool Equals(ArgbColor other)
        {
            return this.A == other.A && this.R == other.R && this.G == other.G && this.B == other.B;
        }
    }
}
