/*
 * Plain data holder pairing a region from RegionsEnum with a mean intensity and a color; the
 * region is fixed at construction, while intensity and color can be reassigned.
 */
using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    /// <summary>
    /// The mean value of every boundingbox-ROI stacked of one label.
    /// </summary>
    public class RegionDefinition
    {
        /// <summary>
        /// Readonly and exposed through the property named RegionsEnum.
        /// </summary>
        private readonly RegionsEnum _region;
        private double _meanIntensity;
        private Color _regionColor;

        public RegionDefinition(RegionsEnum region, double meanIntensity, Color regionColor)
        {
            _region = region;
            MeanIntensity = meanIntensity;
            RegionColor = regionColor;
        }

        public RegionsEnum RegionsEnum => _region;

        public double MeanIntensity
        {
            get => _meanIntensity;
            set => _meanIntensity = value;
        }

        public Color RegionColor
        {
            get => _regionColor;
            set => _regionColor = value;
        }
    }
}
