using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Resources;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// A model representing an annotation - a shape, line, point or symbol - that has a label.
    /// </summary>
    public class LabledAnnotationModel : AnchoredAnnotationModel, ILabeledAnnoation
    {
        /// <summary>
        /// Gets or sets a 3d point that represents the center where the text shall be displayed.
        /// </summary>
        public Point3D TextPosition { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabledAnnotationModel"/> class.
        /// </summary>
        public LabledAnnotationModel()
            : base()
        {
        }

        /// <summary>
        /// Called through its MapperInitialization attribute rather than directly, so it stays
        /// static and parameterless even though nothing in this class calls it.
        /// </summary>
        [MapperInitialization]
        static void InitializeMapper()
        {
            // The version number and type name are what saved annotations are read back by, so
            // changing either affects reading data already stored.
            var grp = AnnotationModel.Mapper.DefineMap<LabledAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.LabledAnnotationModel", false);
            {
                #region serializable properties

                // Only properties listed here are stored, so a new property that must survive
                // saving and reloading has to be added to this group.
                grp.Prop(i => i.TextPosition);

                #endregion serializable properties
            }
        }
    }
}
