/*
 * Text label anchored at a 3D point, with a lazily built WPF FormattedText. Changing the color,
 * size, text or typeface drops the cached FormattedText, and the next read rebuilds it. Changing
 * the position leaves the cache alone and raises PositionChangedEvent instead.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public class Text3D
    {
        public event EventHandler<Point3D> PositionChangedEvent;

        public virtual Point3D Position
        {
            get => _position;
            // Raises the event on every set, even when the value is unchanged, after the field has
            // been updated.
            set
            {
                _position = value;
                PositionChangedEvent?.Invoke(this, _position);
            }
        }

        public ArgbColor Color
        {
            get => color;
            set
            {
                color = value;
                _formattedTextCache = null;
            }
        }

        public double Size
        {
            get => size;
            set
            {
                size = value;
                _formattedTextCache = null;
            }
        }

        public string Text
        {
            get => text;
            set
            {
                text = value;
                _formattedTextCache = null;
            }
        }

        public Typeface Typeface
        {
            get => typeface;
            set
            {
                typeface = value;
                _formattedTextCache = null;
            }
        }

        public FormattedText FormattedText
        {
            get
            {
                // Built with the UI culture current at that moment. A later culture change is not
                // picked up until a property resets the cache.
                if (_formattedTextCache == null)
                {
                    _formattedTextCache = new FormattedText(Text, CultureInfo.CurrentUICulture,
                        FlowDirection.LeftToRight, Typeface, Size, new SolidColorBrush((System.Windows.Media.Color)Color));
                }
                return _formattedTextCache;
            }
        }

        private FormattedText _formattedTextCache;

        /// <summary>
        /// Defaults: white, size 10, empty text, Arial.
        /// </summary>
        private ArgbColor color = new ArgbColor(System.Windows.Media.Colors.White);
        private double size = 10.0;
        private string text = string.Empty;
        private Typeface typeface = new Typeface("Arial");

        private Point3D _position;
    }
}
