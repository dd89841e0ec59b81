/*
 * Groups three lists of legacy scan metadata, Cs, Cn and Props. The constructor creates each list
 * empty, so readers need no null check unless a setter assigns null.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    [ContainsSerializableStreams]
    public class LegacyMetadataScan
    {
        public LegacyMetadataScan()
        {
            Props = new List<LegacyMetadataProperty>();
            Cn = new List<LegacyMetadataComponent>();
            Cs = new List<LegacyMetadataComposite>();
        }

        public List<LegacyMetadataComposite> Cs { get; set; }

        public List<LegacyMetadataComponent> Cn { get; set; }

        public List<LegacyMetadataProperty> Props { get; set; }
    }
}
