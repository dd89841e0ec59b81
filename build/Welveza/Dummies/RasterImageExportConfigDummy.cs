/*
 * Holds one settable flag for including 2D raw data in raster export.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace WELVEZA.Dummies
{
    class RasterImageExportConfigDummy : IDDRasterImageExportOptions
    {
        public bool IncludeRawdataFor2D { get; set; }
    }
}
