using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// The station's import options: whether duplicates are imported and whether imported files are deleted.
    /// </summary>
    [ExportFenterixObject(typeof(IVersionableConfiguration))]
    public class ImportConfiguration : IVersionableConfiguration
    {
        public bool ImportDuplicates { get; set; }

        public bool DeleteFiles { get; set; }

        public string TypeIdentifier => "ImportConfiguration";
    }
}
