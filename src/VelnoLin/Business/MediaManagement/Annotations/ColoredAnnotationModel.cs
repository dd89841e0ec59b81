/*
 * Abstract annotation base that adds a color and a line thickness. Both are stored in private
 * fields and set through CompareSetRaiseProperty. Both are registered with the type mapper as
 * version 1 under a fixed type-name string.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.TypeMapping;
using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    public abstract class ColoredAnnotationModel : AnnotationModel, IColoredAnnotationModel
    {
        #region Private Fields

        private Color _color;
        private double _thickness;

        #endregion Private Fields

        #region Protected Constructors

        /// <summary>
        /// New instances start yellow with thickness 3 until a setter assigns other values.
        /// </summary>
        protected ColoredAnnotationModel()
        {
            _color = Colors.Yellow;
            _thickness = 3;
        }

        #endregion Protected Constructors

        #region Public Properties

        public double Thickness
        {
            get => _thickness;
            set => CompareSetRaiseProperty(ref _thickness, value, () => Thickness);
        }
        
        public Color Color
        {
            get => _color;
            set => CompareSetRaiseProperty(ref _color, value, () => Color);
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// The MapperInitialization attribute marks this as the map setup entry; it only calls the
        /// version 1 definition.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }
        private static void DefineMapV1()
        {
            // The registered name string differs from this class's namespace, so renaming or
            // moving the class does not change it; only Color and Thickness are added here.
            Mapper.DefineMap<ColoredAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.ColoredAnnotationModel", true)
                .Prop(i => i.Color)
                .Prop(i => i.Thickness);
        }

        #endregion Private Methods
    }
}
