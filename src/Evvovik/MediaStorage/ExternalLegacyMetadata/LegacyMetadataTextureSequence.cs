/*
 * Keeps two separate legacy property lists for a texture sequence, CsProps and CnProps. Both start
 * empty, so each can be filled on its own.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataTextureSequence
    {
        public LegacyMetadataTextureSequence()
        {
            CsProps = new List<LegacyMetadataProperty>();
            CnProps = new List<LegacyMetadataProperty>();
        }

        public List<LegacyMetadataProperty> CsProps { get; set; }

        public List<LegacyMetadataProperty> CnProps { get; set; }
    }
}
