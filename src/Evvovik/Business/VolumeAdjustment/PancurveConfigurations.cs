/*
 * Holds the named panorama curve presets loaded from global configuration; each preset is a name
 * with an ordered list of 3D control points.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.VolumeAdjustment
{
    public class PancurveConfiguration
    {
        public string Name { get; set; }
        public List<Point3D> ControlPoints { get; set; }
    }

    public class PancurveConfigurations : IVersionableConfiguration
    {
        public PancurveConfigurations()
        {
            // The list starts empty, so a new instance has no presets rather than a null list.
            CurveConfigurations = new List<PancurveConfiguration>();
        }

        public List<PancurveConfiguration> CurveConfigurations { get; set; }

        public string TypeIdentifier
        {
            get
            {
                return nameof(PancurveConfigurations);
            }
        }
    }
}
