using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// The legacy metadata of a CAD/CAM case, kept as its properties like those of the other media kinds.
    /// </summary>
    public class LegacyMetadataCadCamCase
    {
        public LegacyMetadataCadCamCase()
        {
            Props = new List<LegacyMetadataProperty>();
        }

        public List<LegacyMetadataProperty> Props { get; set; }
    }
}
