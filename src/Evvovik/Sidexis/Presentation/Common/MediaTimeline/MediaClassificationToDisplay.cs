/*
 * Display entry pairing a localized name with the media classifications it stands for; ToString
 * returns the name so list controls show it.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class MediaClassificationToDisplay 
    {
        public string LocalizedName { get; set; }

        public List<MediaClassification> MappedMediaClassifications { get; set; }
        
        public override string ToString()
        {
            return LocalizedName;
        }
    }
}
