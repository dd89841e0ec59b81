using System.Drawing.Printing;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using System.Windows;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Wrapper for <see cref="PaperSize"/>.
    /// </summary>
    /// <remarks>
    /// Dimensions are converted from hundredths of an inch to pixels - DPI is assumed to be 96.
    /// </remarks>
    public sealed class PaperSize
    {
        //  Hundredths of an inch * 0.96 = Screen pixels, assuming DPI is 96.
        private const double HUNDREDTHS_OF_INCH_TO_PIXEL_SCALE = 0.96;

        // Preserve the name, height, and width of the paper,
        // but the new object instance is ambivalent to the properties of the printer used to create it.
        internal PaperSize(System.Drawing.Printing.PaperSize paperSize, System.Windows.Size printableArea)
        {
            // A null paper size throws here; the width, height and name accessors all read it.
            Assertion.NotNull(paperSize, () => paperSize);

            WrappedPaperSize = paperSize;
            // Size.Empty has negative-infinity dimensions, which the Size constructor rejects, so
            // it passes through unscaled. Example: 850 by 1100 hundredths becomes 816 by 1056
            // pixels.
            PrintableArea = printableArea.IsEmpty
                ? System.Windows.Size.Empty
                : new System.Windows.Size(printableArea.Width * HUNDREDTHS_OF_INCH_TO_PIXEL_SCALE, printableArea.Height * HUNDREDTHS_OF_INCH_TO_PIXEL_SCALE);
        }

        /// <summary>
        /// Gets the <see cref="PaperSize"/> wrapped by this instance.
        /// </summary>
        public System.Drawing.Printing.PaperSize WrappedPaperSize { get; }

        /// <summary>
        /// Gets the size of the printable area on the specified <see cref="PaperSize"/>.
        /// </summary>
        public System.Windows.Size PrintableArea { get; }

        /// <summary>
        /// Gets the name of the paper size.
        /// </summary>
        public string Name => WrappedPaperSize.PaperName;

        /// <summary>
        /// Gets the width, in pixels, of the wrapped paper size.
        /// </summary>
        public double Width => WrappedPaperSize.Width * HUNDREDTHS_OF_INCH_TO_PIXEL_SCALE;

        /// <summary>
        /// Gets the height, in pixels, of the wrapped paper size.
        /// </summary>
        public double Height => WrappedPaperSize.Height * HUNDREDTHS_OF_INCH_TO_PIXEL_SCALE;

        /// <summary>
        /// Returns the specified <see cref="PaperSize"/>.
        /// </summary>
        public static explicit operator System.Drawing.Printing.PaperSize(PaperSize paperSize)
        {
            // A null wrapper converts to null rather than throwing.
            return paperSize?.WrappedPaperSize;
        }

        /// <summary>
        /// Returns a <see cref="Size"/> instance with the dimensions of the specified <see cref="PaperSize"/>.
        /// </summary>
        public static implicit operator System.Windows.Size(PaperSize paperSize)
        {
            // Unlike the explicit conversion, a null argument throws NullReferenceException here.
            return new System.Windows.Size(paperSize.Width, paperSize.Height);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var instance = obj as PaperSize;
            // Compares scaled pixel sizes within a tolerance, plus the name; PrintableArea is not
            // compared.
            return instance != null
                   && Width.AlmostEqual(instance.Width)
                   && Height.AlmostEqual(instance.Height)
                   && Name == instance.Name;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Overflow in the multiply-add wraps instead of throwing, whatever the build's checked
            // setting.
            unchecked
            {
                int hash = 17;

                hash = hash * 23 + Width.GetHashCode();
                hash = hash * 23 + Height.GetHashCode();
                hash = hash * 23 + Name.GetHashCode();

                return hash;
            }
        }
    }
}
