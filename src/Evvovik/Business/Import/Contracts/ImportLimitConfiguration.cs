using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// How many imported volumes and other media are opened at once after an import (and above which the import
    /// screen warns).
    /// </summary>
    [ExportFenterixObject(typeof(IVersionableConfiguration))]
    public class ImportLimitConfiguration : IVersionableConfiguration
    {
        public ImportLimitConfiguration()
        {
            MaxVolumeItemsCount = 1;
            MaxNonVolumeItemsCount = 20;
        }

        public int MaxVolumeItemsCount { get; set; }

        public int MaxNonVolumeItemsCount { get; set; }

        public string TypeIdentifier => "ImportLimitConfiguration";
    }
}
