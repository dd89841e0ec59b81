/*
 * Builds XPS documents in memory from a paginated report or a fixed document: each call opens a
 * fresh memory-backed package, registers it in PackageStore under a new pack URI, then writes the
 * report into it.
 */
namespace VelnoLin.Presentation.Printing;

using VelnoLin.Presentation.Printing.Contracts;
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Packaging;

public sealed class ReportXpsDocumentCreator : IReportXpsDocumentCreator
{
    public XpsDocument CreateReport(DocumentPaginator report)
    {
        var results = CreateXpsDocument();
        var writer = XpsDocument.CreateXpsDocumentWriter(results);
        writer.Write(report);
        return results;
    }

    public XpsDocument CreateReport(FixedDocument report)
    {
        var results = CreateXpsDocument();
        var writer = XpsDocument.CreateXpsDocumentWriter(results);
        writer.Write(report);
        return results;
    }

    private static XpsDocument CreateXpsDocument()
    {
        var package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
        var uri = GetPackUri();

        // Registering lets the pack URI given to XpsDocument resolve to this in-memory package;
        // the GUID keeps each URI distinct, since PackageStore rejects duplicates.
        PackageStore.AddPackage(uri, package);

        return new XpsDocument(package, CompressionOption.Maximum, uri.AbsoluteUri);
    }
    
    private static Uri GetPackUri() => new(string.Format("pack://report{0}.xps", Guid.NewGuid()));
}
