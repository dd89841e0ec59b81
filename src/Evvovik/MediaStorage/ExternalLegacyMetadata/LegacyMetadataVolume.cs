/*
 * Holds a volume's legacy metadata: a list of composites plus two property lists, CnProps and
 * Props. Unlike LegacyMetadataScan, it keeps no list of LegacyMetadataComponent objects.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataVolume
    {
        public LegacyMetadataVolume()
        {
            Props = new List<LegacyMetadataProperty>();
            Cs = new List<LegacyMetadataComposite>();
            CnProps = new List<LegacyMetadataProperty>();
        }

        public List<LegacyMetadataComposite> Cs { get; set; }

        public List<LegacyMetadataProperty> CnProps { get; set; }

        public List<LegacyMetadataProperty> Props { get; set; }
    }
}
