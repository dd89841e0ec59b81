/*
 * Abstract base of 3D quality check results; XmlInclude lets XML serialization of this type handle
 * both listed subclasses.
 */
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [XmlInclude(typeof(QualityCheckDIN6868RecoResult))]
    [XmlInclude(typeof(QualityCheckEvvovik3DRecoResult))]
    public abstract class QualityCheck3DResult : DataResult
    {
        protected QualityCheck3DResult()
        {
        }
    }
}
