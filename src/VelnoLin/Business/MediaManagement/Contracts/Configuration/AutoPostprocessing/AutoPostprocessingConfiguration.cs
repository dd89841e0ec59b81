using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing
{
    /// <summary>
    /// The station's automatic post-processing, one item per image type.
    /// </summary>
    public class AutoPostprocessingConfiguration : IVersionableConfiguration
    {
        public AutoPostprocessingConfiguration()
        {
            Items = new List<AutoPostprocessingConfigurationItem>();
        }

        public List<AutoPostprocessingConfigurationItem> Items { get; set; }

        public string TypeIdentifier
        {
            get { return nameof(AutoPostprocessingConfiguration); }
        }
    }
}
