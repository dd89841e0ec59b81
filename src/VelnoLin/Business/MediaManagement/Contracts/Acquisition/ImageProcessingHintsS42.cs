using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The processing that the acquisition asks for: brightness and contrast (null when not given) and the filters in
    /// the order they are applied.
    /// </summary>
    public class ImageProcessingHintsS42
    {
        public ImageProcessingHintsS42()
        {
            FilterInfos = new List<FilterInfoS42>();
        }

        public double? Brightness { get; set; }

        public double? Contrast { get; set; }

        public List<FilterInfoS42> FilterInfos { get; set; }
    }
}
