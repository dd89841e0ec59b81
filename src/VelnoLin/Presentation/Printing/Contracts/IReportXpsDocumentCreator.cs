using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Used to create an <see cref="XpsDocument"/> from report content.
    /// </summary>
    public interface IReportXpsDocumentCreator
    {
        /// <summary>
        /// Create an <see cref="XpsDocument"/> representing the specified <see cref="DocumentPaginator"/>.
        /// </summary>
        /// <param name="report">
        /// The content to convert into an <see cref="XpsDocument"/>.
        /// </param>
        XpsDocument CreateReport(DocumentPaginator report);

        /// <summary>
        /// Create an <see cref="XpsDocument"/> representing the specified <see cref="FixedDocument"/>.
        /// </summary>
        /// <param name="report">
        /// The content to convert into an <see cref="XpsDocument"/>.
        /// </param>
        XpsDocument CreateReport(FixedDocument report);
    }
}
