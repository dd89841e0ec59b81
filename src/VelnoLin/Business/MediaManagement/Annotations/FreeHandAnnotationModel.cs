using System.Collections.Generic;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// FreeHand Annotation Model
    /// </summary>
    public class FreeHandAnnotationModel : AnchoredAnnotationModel, IFreeHandAnnotationModel
    {
        /// <summary> Initializes Mapper during unit test setup. Keep parameterless (reserved method) </summary>
        [MapperInitialization]
        private static void InitializeMapper() { DefineMapV1(); }

        /// <summary>
        /// Initializes all properties to their default value.
        /// </summary>
        public FreeHandAnnotationModel()
        {
            
        }

        /// <summary>
        /// Creates a freehand annotation tied to the given anchors; the anchors go to the base
        /// model and the color is set afterwards.
        /// </summary>
        public FreeHandAnnotationModel(IEnumerable<MediaAnchor> anchors, Color color) : base(anchors)
        {
            Color = color;
        }


        /// <summary>
        /// Registers version 1 of this type under its older full type name so annotations saved
        /// under that name map back to this class.
        /// </summary>
        private static void DefineMapV1()
        {
            AnnotationModel.Mapper.DefineMap<FreeHandAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.FreeHandAnnotationModel", true);
        }
    }
}
