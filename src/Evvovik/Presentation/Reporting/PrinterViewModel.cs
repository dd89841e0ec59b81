/*
 * Wraps an IPrinter for display. Two view models count as equal when their DisplayName, the
 * printer's name, matches, so separate instances for the same printer compare equal.
 */
using System;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting
{
    internal sealed class PrinterViewModel : NotifyPropertyChangedBase, IPrinterViewModel
    {
        public PrinterViewModel(IPrinter printer)
        {
            Model = printer;
        }

        /// <inheritdoc />
        public string DisplayName => Model?.Name;
        
        /// <inheritdoc />
        public IPrinter Model { get; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Compares ordinally. Two null names count as equal, and a null model gives a null
            // name.
            return obj is IPrinterViewModel other && string.Equals(other.DisplayName, DisplayName);
        }
        
        /// <inheritdoc />
        public override int GetHashCode()
        {
            // A null name hashes to 0, so objects that Equals treats as equal also share a hash.
            if (DisplayName == null)
                return 0;
            
            return DisplayName.GetHashCode();
        }
    }
}
