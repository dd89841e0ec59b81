/*
 * Abstract colored annotation that adds a dash style for its outline. The style is kept as a
 * frozen clone, so later changes to the caller's DashStyle do not reach the annotation, and the
 * stored style cannot be modified. The mapper setup registers DoubleCollection and DashStyle maps
 * before the model map, because Style's Dashes is a DoubleCollection.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.TypeMapping;
using System.Linq;
using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    public abstract class ColoredLineAnnotationModel : ColoredAnnotationModel, IColoredLineAnnotationModel
    {
        #region Private Fields

        private DashStyle _style;

        #endregion Private Fields

        #region Protected Constructors

        protected ColoredLineAnnotationModel()
        {
            // Cloning the shared DashStyles.Solid and freezing the clone gives each instance its
            // own read-only style.
            _style = DashStyles.Solid.Clone();
            _style.Freeze();
        }

        #endregion Protected Constructors

        #region Public Properties

        public DashStyle Style
        {
            get => _style;
            set
            {
                // This is a reference comparison. Assigning the stored instance returns without
                // notification, but an equal-valued different instance is cloned again and raises
                // a change.
                if (_style == value) return;
                // Null is stored as is, with no clone or freeze.
                if (value == null)
                {
                    _style = null;
                }
                else
                {
                    _style = value.Clone();
                    _style.Freeze();
                }

                RaisePropertyChanged(nameof(Style));
            }
        }

        #endregion Public Properties

        #region Private Methods

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        private static void DefineMapV1()
        {
            Mapper.DefineMap<DoubleCollection>(1, "System.Windows.Media.DoubleCollection", true)
                .Action(
                    (i, meta) =>
                    {
                        // Writes each dash value as one element of a list property named
                        // DoubleCollection; the reverse lambda reads that list back, keeps only
                        // double entries and adds them to the collection.
                        i.ForEach(elementValue => { meta.AddElementToListProperty(nameof(DoubleCollection), "System.Windows.Media.DoubleCollection", 1, elementValue); });
                    },
                    (meta, i) => { meta.GetList(nameof(DoubleCollection)).OfType<double>().ForEach(i.Add); });
            // Only Offset and Dashes are mapped; Dashes goes through the DoubleCollection map
            // above.
            Mapper.DefineMap<DashStyle>(1, "System.Windows.Media.DashStyle", true)
                .Prop(i => i.Offset)
                .Prop(i => i.Dashes);
            Mapper.DefineMap<ColoredLineAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.ColoredLineAnnotationModel", true)
                .Prop(i => i.Style);
        }

        #endregion Private Methods
    }
}
