/*
 * Carries the inputs of one icon rendering job from the calling thread to the rendering thread and
 * the outcome back. The inputs are fixed at construction, while the rendering thread sets Result
 * or Exception, and Completed and Failed report which is set by testing it for null.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

namespace VelnoLin.Tools.IconRendering
{
    public sealed class IconRendererData
    {
        /// <summary>
        /// Its HighContrastIcon pixel size sets the layout scale even when the normal Icon is
        /// drawn.
        /// </summary>
        private readonly IconAnnotationItem iconInfo;
        private readonly PixelFormat format;
        /// <summary>
        /// Only 5% of each maximum is used as the target icon side, with a floor of 32.
        /// </summary>
        private readonly int maxWidth;
        private readonly int maxHeight;
        private readonly bool useHighContrastIcon;
        /// <summary>
        /// Gray level used on all three channels of the background when the format is not Bgra32.
        /// </summary>
        private readonly byte transparentGray;
        private IconRendererResult result;
        /// <summary>
        /// Captured with ExceptionDispatchInfo so Render can pass on the original exception with
        /// its stack trace.
        /// </summary>
        private ExceptionDispatchInfo exception;

        public IconRendererData(IconAnnotationItem iconInfo, PixelFormat format, int maxWidth, 
                                int maxHeight, bool useHighContrastIcon, byte transparentGray)
        {
            this.iconInfo = iconInfo;
            this.format = format;
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
            this.useHighContrastIcon = useHighContrastIcon;
            this.transparentGray = transparentGray;
        }

        public IconAnnotationItem IconInfo
        {
            get { return iconInfo; }
        }

        public PixelFormat Format
        {
            get { return format; }
        }

        public int MaxWidth
        {
            get { return maxWidth; }
        }

        public int MaxHeight
        {
            get { return maxHeight; }
        }

        public bool UseHighContrastIcon
        {
            get { return useHighContrastIcon; }
        }

        public byte TransparentGray
        {
            get { return transparentGray; }
        }

        public IconRendererResult Result
        {
            get { return result; }
            set { result = value; }
        }

        public ExceptionDispatchInfo Exception
        {
            get { return exception; }
            set { exception = value; }
        }

        public bool Completed
        {
            get { return Result != null; }
        }

        /// <summary>
        /// Render tests this before Completed.
        /// </summary>
        public bool Failed
        {
            get { return Exception != null; }
        }
    }
}
