/*
 * Adds a scale factor to an annotation model. It starts at 1.0, and its setter goes through the
 * inherited CompareSetRaiseProperty helper. A version 1 mapper definition records
 * VisualElementScale under a fully qualified type name string.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    public class ScaleAnnotationModel : AnnotationModel, IScaleAnnotationModel
    {
        private double _visualElementScale;

        [MapperInitialization]
        private static void InitializeMapper()
        {
            // Only forwards to DefineMapV1, so the version 1 map definition stays in one method.
            DefineMapV1();
        }

        /// <inheritdoc/>
        public double VisualElementScale
        {
            get => _visualElementScale;
            set => CompareSetRaiseProperty(ref _visualElementScale, value,
                    () => VisualElementScale); 
        }

        private static void DefineMapV1()
        {
            var mapBuilder = Mapper.DefineMap<ScaleAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.ScaleAnnotationModel", true);

            // VisualElementScale is the only property this map lists.
            mapBuilder.Prop(_ => _.VisualElementScale);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleAnnotationModel"/> class.
        /// </summary>
        public ScaleAnnotationModel()
        {
            // Writing the field directly bypasses the setter, so CompareSetRaiseProperty is not
            // called during construction.
            _visualElementScale = 1.0;
        }
    }
}
