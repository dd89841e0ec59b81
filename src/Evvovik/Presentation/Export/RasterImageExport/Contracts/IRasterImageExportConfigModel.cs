/*
 * Holds the raster image export settings: directory, the raw-data flag for 2D and the default
 * OutputProfile, with explicit load and save operations.
 */
using Evvovik.Presentation.Export.Configuration;

namespace Evvovik.Presentation.Export.RasterImageExport.Contracts
{
    public interface IRasterImageExportConfigModel
    {
        string ExportDirectory { get; set; }
        bool IncludeRawdataFor2D { get; set; }
        OutputProfile DefaultOutputProfile { get; set; }
        void LoadConfiguration();
        void SaveConfiguration();
    }
}
