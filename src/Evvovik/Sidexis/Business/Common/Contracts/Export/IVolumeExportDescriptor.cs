using VelnoLin.Tools;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public interface IVolumeExportDescriptor : IIdentifyable
    {
        /// <summary>
        /// Gets the export directory.
        /// </summary>
        string ExportDirectory { get; }

        /// <summary>
        /// Gets the name of the exported media.
        /// </summary>
        string ExportedMediaName { get; }
    }
}
