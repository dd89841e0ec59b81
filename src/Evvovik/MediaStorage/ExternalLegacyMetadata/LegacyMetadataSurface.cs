/*
 * Holds a surface's legacy metadata properties in one list, which the constructor creates empty
 * rather than leaving null.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataSurface
    {
        public LegacyMetadataSurface()
        {
            Props = new List<LegacyMetadataProperty>();
        }

        public List<LegacyMetadataProperty> Props { get; set; }
    }
}
