/*
 * Turns annotation models into WPF elements for a panorama view. It keeps one registration list
 * for on-screen rendering and one for offscreen rendering. Each list holds a single registration
 * for IOrientationIndicator3DAnnotationModel, so both paths build the same orientation indicator.
 * Callers should check CanCreateAdapterFor or CanCreateOffscreenAdapterFor first, because Create
 * and CreateForOffscreen throw when no registration matches. Each build gets a fresh
 * property-changed listener from the injected factory.
 */
namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;

    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Presentation.Scenes3D.Annotations;
    using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
    using VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;

    using Evvovik.Quatato.Utilities;

    /// <summary>
    ///     The annotation wpf factory.
    /// </summary>
    public class PanoramaWpfAnnotationFactory : IAnnotationWpfFactory
    {
        #region Fields

        private readonly IMediaFrameViewBase _view;
        /// <summary>
        /// Registrations for on-screen elements, checked in list order by CanCreateAdapterFor and
        /// Create.
        /// </summary>
        private readonly IEnumerable<AnnotationWpfRegistration> _adapterRegistrations;
        /// <summary>
        /// Registrations for offscreen rendering, which are separate from the on-screen list so
        /// each path can accept its own set of model types.
        /// </summary>
        private readonly IEnumerable<AnnotationWpfRegistration> _offscreenAdapterRegistrations;
        private readonly VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts.INotifyPropertyChangedListenerFactory _notifyPropertyChangedListenerFactory;

        #endregion

        #region Constructors

        /// <summary>
        /// The panorama shows the orientation indicator, fixed: a panorama is always seen from the front.
        /// </summary>
        public PanoramaWpfAnnotationFactory(Evvovik.Quatato.Visualization.Scene2DProjectionSplineRoi scene, IMediaFrameViewBase view,
            VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts.INotifyPropertyChangedListenerFactory notifyPropertyChangedListenerFactory)
        {
            _view = view;
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            // The on-screen list has one entry, so only orientation indicator models are accepted
            // here.
            _adapterRegistrations = new List<AnnotationWpfRegistration>
            {
                AnnotationWpfRegistration.Create<IOrientationIndicator3DAnnotationModel>(CreateOrientationIndicator)
            };
            // The offscreen lambda drops its second argument, the offscreen rendering data, so
            // offscreen indicators come out the same as on-screen ones.
            _offscreenAdapterRegistrations = new List<AnnotationWpfRegistration>
            {
                AnnotationWpfRegistration.CreateForOffscreenRendering<IOrientationIndicator3DAnnotationModel>((annotation, _) => CreateOrientationIndicator(annotation))
            };
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     The can create adapter for.
        /// </summary>
        /// <param name="annotationModel">
        ///     The annotation model.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool CanCreateAdapterFor(IAnnotationModel annotationModel)
        {
            // With the single registration, this is true only when that registration accepts the
            // model, and false for every other annotation type.
            return this._adapterRegistrations.Any(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel));
        }

        /// <summary>
        ///     The can create offscreen adapter for.
        /// </summary>
        /// <param name="annotationModel">
        ///     The annotation model.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        public bool CanCreateOffscreenAdapterFor(IAnnotationModel annotationModel)
        {
            // Checks only the offscreen list, so the answer can differ from CanCreateAdapterFor if
            // the two lists ever register different types.
            return this._offscreenAdapterRegistrations.Any(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel));
        }

        /// <summary>
        ///     The create.
        /// </summary>
        /// <param name="annotationModel">
        ///     The annotation model.
        /// </param>
        /// <returns>
        ///     The <see cref="UIElement" />.
        /// </returns>
        /// <exception cref="System.Exception">
        /// </exception>
        public UIElement Create(IAnnotationModel annotationModel)
        {
            if (!this.CanCreateAdapterFor(annotationModel))
            {
                // Unsupported models fail here with a general exception rather than returning
                // null, so callers must check first or catch.
                throw new System.Exception("Cannot map annotation model to adapter.");
            }

            // Uses the same predicate as the check above, so if several registrations matched, the
            // earliest one in the list would build the element.
            return this._adapterRegistrations.First(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel)).Create(annotationModel);
        }

        /// <summary>
        ///     The create for offscreen.
        /// </summary>
        /// <param name="annotationModel">
        ///     The annotation model.
        /// </param>
        /// <param name="offscreenRenderingData">
        ///     The offscreenRenderingData.
        /// </param>
        /// <returns>
        ///     The <see cref="UIElement" />.
        /// </returns>
        /// <exception cref="System.Exception">
        /// </exception>
        public UIElement CreateForOffscreen(IAnnotationModel annotationModel, IOffscreenRenderingData offscreenRenderingData)
        {
            if (!this.CanCreateOffscreenAdapterFor(annotationModel))
            {
                throw new System.Exception("Cannot map annotation model to adapter.");
            }

            // The offscreen rendering data is passed to the registration, but the orientation
            // indicator lambda ignores it.
            return this._offscreenAdapterRegistrations
                .First(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel)).CreateForOffscreenRendering(annotationModel, offscreenRenderingData);
        }

        private UIElement CreateOrientationIndicator(IOrientationIndicator3DAnnotationModel annotation)
        {
            // The view model uses a fixed vector (0, 1, 0) instead of following the camera, so the
            // indicator does not turn with the view.
            var orientationIndicator = new OrientationIndicator
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                DataContext = new OrientationIndicatorFixedViewModel(
                    new Vector3D(0, 1, 0),
                    this._notifyPropertyChangedListenerFactory.Create())
                {
                    Model = annotation
                }
            };

            // A new element and a new view model are built on every call, and nothing is cached,
            // so each caller owns its own indicator.
            return orientationIndicator;
        }

        #endregion
    }
}
