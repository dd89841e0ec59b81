/*
 * Registers the length measurement annotation with the shared annotation mapper as version 1 under
 * a fixed type name, declaring no serializable properties of its own.
 */
using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Resources;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// Represents a length measurement annotation.
    /// </summary>
    public class LengthMeasurementModel : LengthMeasurementModelBase, ILengthMeasurementModel
    {
        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        static void DefineMapV1()
        {
            // The returned map group is discarded because no properties are added to it.
            _ = AnnotationModel.Mapper.DefineMap<LengthMeasurementModel>(1, "VelnoLin.Business.Model.Annotations.LengthMeasurementModel", true);
        }
    }
}
