namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Media.Contracts;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
    using VelnoLin.Tools.IconRendering;
    using VelnoLin.Tools.Types;

    /// <summary>
    /// A view model for a DX mirroring annotation.
    /// </summary>
    public class MirroringAnnotationViewModel : NotifyPropertyChangedBase
    {
        private readonly IMirroringAnnotationModel _model;
        private readonly NotifyPropertyChangedListener _listener;

        private Alignment2D _annotationPosition;
        private AxisAligned2DMirroring _mirroring;
        private double _visualScale;

        /// <summary>
        /// Initializes a new instance of the <see cref="MirroringAnnotationViewModel"/> class.
        /// </summary>
        /// <param name="model">The source data model to use.</param>
        public MirroringAnnotationViewModel(
            IMirroringAnnotationModel model)
        {
            // The indexers in HorizontalIcon and VerticalIcon rely on this check that both keys
            // exist.
            Assertion.IsTrue(DataModelIsValid(model));

            this._model = model;
            this._listener = new NotifyPropertyChangedListener();

            this.Initialize();
        }

        /// <summary>
        /// Gets mirroring rotation mode.
        /// </summary>
        public AxisAligned2DMirroring Mirroring
        {
            get => this._mirroring;

            private set => this.CompareSetRaiseProperty(ref this._mirroring, value, () => this.Mirroring);
        }

        /// <summary>
        /// Gets the spatial scale of the image item if the annotation is to visualize a sized annotation, eg. translate or scale.
        /// </summary>
        public double VisualScale
        {
            get => this._visualScale;

            // The setter is public, so a value written here is not pushed back to the model and is
            // overwritten on the next model scale change.
            set => this.CompareSetRaiseProperty(ref this._visualScale, value, () => this.VisualScale);
        }

        /// <summary>
        /// Gets a value indicating whether to display high contrast icons for <see cref="HorizontalIcon"/> and <see cref="VerticalIcon"/>.
        /// </summary>
        public bool UseHighContrastIcons => this._model.UseHighContrastIcons;

        /// <summary>
        /// Gets the icon for horizontal mirroring.
        /// </summary>
        public IconAnnotationItem HorizontalIcon => this._model.DataItems[AxisAligned2DMirroring.Horizontal];

        /// <summary>
        /// Gets the icon for vertical mirroring.
        /// </summary>
        public IconAnnotationItem VerticalIcon => this._model.DataItems[AxisAligned2DMirroring.Vertical];

        /// <summary>
        /// Gets the annotation position.
        /// </summary>
        public Alignment2D AnnotationPosition
        {
            get => this._annotationPosition;

            private set => this.CompareSetRaiseProperty(ref this._annotationPosition, value, () => this.AnnotationPosition);
        }

        /// <summary>
        /// Accepts a model only when it has exactly two icons, one keyed Horizontal and one
        /// Vertical, sharing the same alignment. A null model, a missing key or differing
        /// alignments all return false.
        /// </summary>
        private static bool DataModelIsValid(object model)
        {
            if (model is IMirroringAnnotationModel m &&
                m.DataItems != null &&
                m.DataItems.Count == 2)
            {
                IconAnnotationItem horizontal = m.DataItems.TryGetNullableValue(AxisAligned2DMirroring.Horizontal);
                IconAnnotationItem vertical = m.DataItems.TryGetNullableValue(AxisAligned2DMirroring.Vertical);

                if (horizontal != null &&
                    vertical != null &&
                    horizontal.Alignment == vertical.Alignment)
                {
                    return true;
                }
            }

            return false;
        }

        private void Initialize()
        {
            this.Mirroring = this._model.Mirroring;
            this.VisualScale = this._model.VisualElementScale;

            // Taking the first entry is enough because validation requires both icons to have the
            // same alignment, so either icon gives the same position.
            KeyValuePair<AxisAligned2DMirroring, IconAnnotationItem> item = this._model.DataItems.First();

            // The position is read once here and never refreshed, so later changes to an icon's
            // alignment do not move the annotation.
            this.AnnotationPosition = item.Value.Alignment;

            // Only Mirroring and VisualElementScale are tracked. UseHighContrastIcons and the
            // icons are read from the model on each access and raise no change notification of
            // their own.
            this._listener.Attach(this._model, m => m.Mirroring, () =>
            {
                this.Mirroring = this._model.Mirroring;
            });

            this._listener.Attach(this._model, m => m.VisualElementScale, () =>
            {
                this.VisualScale = this._model.VisualElementScale;
            });
        }
    }
}
