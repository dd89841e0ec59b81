/*
 * Holds the raster image export settings: the target directory, the default output profile and
 * whether 2D raw data is included. The constructor places the export directory under the common
 * application data folder, creating that folder when it is missing, and turns raw data inclusion
 * on. TypeIdentifier returns a fixed name for the configuration type.
 */
using System.IO;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Presentation.Export.Configuration;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public class RasterImageExportConfiguration : IVersionableConfiguration
    {
        public RasterImageExportConfiguration()
        {
            // ExportDirectory still has its default null here, and Directory.Exists returns false
            // for null, so this branch runs on every construction.
            if (!Directory.Exists(ExportDirectory))
            {
                var userShellFolder = Path.Combine(System.Environment.GetFolderPath(
                                System.Environment.SpecialFolder.CommonApplicationData), @"Evvovik\SidexisExport");
                if (!Directory.Exists(userShellFolder))
                {
                    Directory.CreateDirectory(userShellFolder);
                }
                ExportDirectory = userShellFolder;
            }
            IncludeRawdataFor2D = true;
        }

        public string ExportDirectory { get; set; }

        public OutputProfile DefaultOutputProfile { get; set; }

        public bool IncludeRawdataFor2D { get; set; }

        public string TypeIdentifier
        {
            get
            {
                return "RasterImageExportConfiguration";
            }
        }
    }
}
