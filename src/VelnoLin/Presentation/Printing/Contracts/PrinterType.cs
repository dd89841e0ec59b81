namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Identifies a printers type according to its name.
    /// </summary>
    /// <remarks>
    /// Backed by int for WPF/XAML bindings.
    /// </remarks>
    public enum PrinterType
    { 
        /// <summary>
        /// Unable to determine the printer type
        /// </summary>
        Unknown,

        /// <summary>
        /// A printer connected to the local computer via a port.
        /// </summary>
        Local,

        /// <summary>
        /// A printer connected to a computer other than the one currently printing.
        /// </summary>
        Remote,
    }
}
