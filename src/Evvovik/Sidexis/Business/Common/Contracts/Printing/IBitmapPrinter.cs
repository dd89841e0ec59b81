using System.Collections.Generic;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    /// <summary>
    /// Provides the functionality to print a collection of <see cref="BitmapSource">BitmapSources</see> on a printer.
    /// </summary>
    public interface IBitmapPrinter
    {
        /// <summary>
        /// Prints the passed pages on the given printer.
        /// Throws an exception when the printer could not be accessed. 
        /// </summary>
        void Print(IEnumerable<BitmapSource> pages, IPrinter printer);
    }
}
