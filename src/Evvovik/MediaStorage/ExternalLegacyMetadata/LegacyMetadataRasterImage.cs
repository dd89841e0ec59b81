/*
 * Holds a raster image's legacy metadata as a single property list.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    [ContainsSerializableStreams]
    public class LegacyMetadataRasterImage
    {
        public LegacyMetadataRasterImage()
        {
            // Created empty so callers can add properties without a null check.
            Properties = new List<LegacyMetadataProperty>();
        }

        public List<LegacyMetadataProperty> Properties { get; set; }
    }
}
