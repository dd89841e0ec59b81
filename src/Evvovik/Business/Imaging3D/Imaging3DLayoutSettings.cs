/*
 * Holds one stored value of a named property for one projection type, as a layout settings record.
 */
using Evvovik.Imaging3D.Resources;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Business.Imaging3D
{
    internal class Imaging3DLayoutSettings
    {
        public ProjectionType ProjectionType { get; set; }

        public string Property { get; set; }

        public object Value { get; set; }
    }
}
