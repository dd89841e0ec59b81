/*
 * Bridges report export between API callers and the report plugins the factory provides.
 * GetDicomReportExporters describes each available plugin, and ExportReport finds a plugin by
 * name, converts the report's preview and pages into raster images with their physical pixel
 * sizes, and hands the result to that plugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Export;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Internal.Export
{
    internal class ReportExportGateway : IReportExportGateway
    {
        private readonly IExportPluginsFactory _exportPluginsFactory;

        public ReportExportGateway(IExportPluginsFactory exportPluginsFactory)
        {
            _exportPluginsFactory = exportPluginsFactory;
        }

        public IEnumerable<DicomReportExporter> GetDicomReportExporters()
        {
            var reportExportPlugins = _exportPluginsFactory.GetReportExportPlugins();
            // The projection is deferred, so the exporter objects and their BitmapImage icons are
            // created anew each time the caller enumerates the result.
            var dicomReportExporters = reportExportPlugins
                .Select(p => new DicomReportExporter(p.Name, p.Heading, p.Description, new BitmapImage(p.ExportIcon),
                    p.ToolTip));
            return dicomReportExporters;
        }

        public void ExportReport(DicomReportExporter reportExporter, DicomExportableReport dicomExportableReport)
        {
            var report = _exportPluginsFactory.GetReportExportPlugins().FirstOrDefault(p => p.Name == reportExporter.Name);
            // Also covers a missing name: FirstOrDefault then yields null, which fails the type
            // pattern, so both cases throw ArgumentException.
            if (!(report is IReportExportPlugin reportExportPlugin))
            {
                throw new ArgumentException($@"The dicom report exporter '{reportExporter.Name}' to perform the dicom report was not found.");
            }

            var physicalPixelSizeX = dicomExportableReport.PreviewIcon.GetPhysicalPixelSizeX();
            var physicalPixelSizeY = dicomExportableReport.PreviewIcon.GetPhysicalPixelSizeY();

            var fenterixRasterImage = dicomExportableReport.PreviewIcon.ToFenterixRasterImage(physicalPixelSizeX, physicalPixelSizeY);

            // Each page keeps its own physical pixel sizes; the Select is deferred, so pages are
            // converted only when the sequence is enumerated.
            var bitmapSources = dicomExportableReport.Pages.Select(p=>p.ToFenterixRasterImage(p.GetPhysicalPixelSizeX(),p.GetPhysicalPixelSizeY()));
            var exportableReport = new ExportableReport(fenterixRasterImage, bitmapSources, dicomExportableReport.Metadata);
         
            reportExportPlugin.ExportReport(exportableReport);
        }
    }
}
