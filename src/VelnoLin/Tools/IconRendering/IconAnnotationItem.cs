/*
 * Holds the data for one annotation icon: a default bitmap, a high-contrast bitmap, an alignment
 * and an offset vector. Both constructors store their arguments unchanged, and every property is a
 * plain get/set over its backing field, so nothing is validated and null bitmaps are accepted.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Math3D;
using System.Windows.Controls;

namespace VelnoLin.Tools.IconRendering
{
    /// <summary> 
    /// Icon item that consists of default and high contrast 2d bitmap icons.
    /// The icon gets placed relative to the center of the corresponding node.
    /// An offset vector can be defined for small adjustments.
    /// </summary>
    public sealed class IconAnnotationItem
    {
        /// <summary>
        /// Delegates to the four-argument constructor with new Vector(), which gives an offset of
        /// (0, 0).
        /// </summary>
        public IconAnnotationItem(BitmapSource defaultIcon, BitmapSource highContrastIcon, Alignment2D alignment)
            : this(defaultIcon, highContrastIcon, alignment, new Vector())
        {
        }

        public IconAnnotationItem(BitmapSource defaultIcon, BitmapSource highContrastIcon, Alignment2D alignment, Vector offset)
        {
            Icon = defaultIcon;
            HighContrastIcon = highContrastIcon;
            Alignment = alignment;
            Offset = offset;
        }

        public BitmapSource Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
            }
        }

        /// <summary>
        /// Stored independently of Icon; nothing in this class chooses between the two bitmaps.
        /// </summary>
        public BitmapSource HighContrastIcon
        {
            get
            {
                return _highContrastIcon;
            }
            set
            {
                _highContrastIcon = value;
            }
        }

        public Alignment2D Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                    _alignment = value;
            }
        }

        /// <summary>
        /// Vector is a struct, so setting Offset replaces the whole value; it stays (0, 0) when the
        /// three-argument constructor is used.
        /// </summary>
        public Vector Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        private BitmapSource _icon;
        private BitmapSource _highContrastIcon;
        private Alignment2D _alignment;
        private Vector _offset;
    }
}
