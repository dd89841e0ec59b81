using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Export
{
  /// <summary>
  /// A report export plugin that takes DICOM reports, found by its name.
  /// </summary>
  public class DicomReportExporter
  {
    public DicomReportExporter(string name, string heading, string description, BitmapSource icon, string toolTip)
    {
      this.Name = name;
      this.Heading = heading;
      this.Description = description;
      this.Icon = icon;
      this.ToolTip = toolTip;
    }

    public string Name { get; private set; }
    public string Heading { get; private set; }
    public string Description { get; private set; }
    public BitmapSource Icon { get; private set; }
    public string ToolTip { get; private set; }
  }

  /// <summary>
  /// A report to export: its preview icon, its pages and the DICOM metadata that goes with them.
  /// </summary>
  public class DicomExportableReport
  {
    public DicomExportableReport(BitmapSource previewIcon, IEnumerable<BitmapSource> pages, byte[] metadata)
    {
      this.PreviewIcon = previewIcon;
      this.Pages = pages.ToList();
      this.Metadata = metadata;
    }

    public BitmapSource PreviewIcon { get; private set; }
    public IReadOnlyCollection<BitmapSource> Pages { get; private set; }
    public byte[] Metadata { get; private set; }
  }

  public interface IReportExportGateway
  {
    IEnumerable<DicomReportExporter> GetDicomReportExporters();

    /// <summary>
    /// Throws when no report export plugin of that name is registered.
    /// </summary>
    void ExportReport(DicomReportExporter reportExporter, DicomExportableReport dicomExportableReport);
  }
}
