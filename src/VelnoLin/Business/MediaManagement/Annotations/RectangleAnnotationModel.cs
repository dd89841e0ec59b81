using System;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <inheritdoc cref="IRectangleAnnotationModel" />
    public class RectangleAnnotationModel : ColoredLineAnnotationModel, IRectangleAnnotationModel
    {
        private OrientedRectangle _rectangle;
        private RectangleAnnotationAppearance _appearance;

        /// <summary>
        /// Registers the serialization mappings for this type; each mapping version gets its own
        /// Define method called from here.
        /// </summary>
        [MapperInitialization()]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        ///     Defines Mapping version 1 (<c>DefineMap(1, "VelnoLin.Business.Model.Annotations.RectangleAnnotationModel", true)</c>):
        /// </summary>
        /// <remarks>
        ///     <para>From V1 onwards: allows partially initialized models.</para>
        /// </remarks>
        private static void DefineMapV1()
        {
            // The type name is the key stored data is matched by, so it must not change even
            // though it differs from this class's namespace; properties left out of stored data
            // stay at their defaults because partial models are allowed.
            var model = Mapper.DefineMap<RectangleAnnotationModel>(version: 1, mapIdentifier: "VelnoLin.Business.Model.Annotations.RectangleAnnotationModel")
                .Prop(i => i.MediaFrameSliceGuid)
                .Prop(i => i.Rectangle)
                .Prop(i => i.Appearance);
        }
        
        /// <summary>
        /// This is required for deserialization. You can also use it for serialization.
        /// </summary>
        public RectangleAnnotationModel()
        {}

        /// <inheritdoc cref="IRectangleAnnotationModel" />
        public RectangleAnnotationModel(Guid mediaFrameSliceId, OrientedRectangle slice) : this(mediaFrameSliceId, slice, default)
        {
            
        }

        /// <summary>
        /// Instantiates a new instance of <see cref="RectangleAnnotationModel"/>. This is essentially the default constructor but with the included properties
        /// available in the parameters.
        /// </summary>
        public RectangleAnnotationModel(Guid mediaFrameSliceId, OrientedRectangle slice, RectangleAnnotationAppearance rectangleAnnotationAppearance)
        {
            // The slice id has a private setter, so it can only be set here or by deserialization
            // through the mapper.
            MediaFrameSliceGuid = mediaFrameSliceId;
            Rectangle = slice;
            // Appearance is left at its default when the two-argument constructor is used.
            Appearance = rectangleAnnotationAppearance;
        }

        /// <summary>
        /// The slice ID which the annotation represents.
        /// </summary>
        public Guid MediaFrameSliceGuid { get; private set; }

        /// <summary>
        /// The <see cref="OrientedRectangle"/> representing the annotation.
        /// </summary>
        public OrientedRectangle Rectangle
        {
            get => _rectangle;
            // Raises a change notification only when the value differs, so assigning the same
            // rectangle again does not notify bindings.
            set => CompareSetRaiseProperty(ref _rectangle, value, () => Rectangle);
        }

        /// <summary>
        /// The informational appearance to use.
        /// </summary>
        public RectangleAnnotationAppearance Appearance
        {
            get => _appearance;
            set => CompareSetRaiseProperty(ref _appearance, value, () => Appearance);
        }
    }
}
