using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// FreeLineDrawing Annotation Model
    /// </summary>
    public class FreeLineDrawingAnnotationModel : AnchoredAnnotationModel, IFreeLineDrawingAnnotationModel, IWidgetAnnotationModel
    {
        /// <summary> Initializes Mapper during unit test setup. Keep parameterless (reserved method) </summary>
        [MapperInitialization]
        private static void InitializeMapper() { DefineMapV1(); }

        /// <summary>
        /// Version 1 map keeps the older full type name as the stored key; loading stored freeline
        /// annotations depends on that string staying unchanged.
        /// </summary>
        private static void DefineMapV1()
        {
            AnnotationModel.Mapper.DefineMap<FreeLineDrawingAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.FreeLineDrawingAnnotationModel", true);
        }

        /// <summary>
        /// Initializes all properties to their default value.
        /// </summary>
        public FreeLineDrawingAnnotationModel()
        {
        }
    }
}
