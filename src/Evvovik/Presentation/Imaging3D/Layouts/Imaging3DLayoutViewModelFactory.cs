/*
 * Builds the view model for a 3D imaging layout, picking one of four concrete layout view models
 * from the layout's Modus. ViewModelFactory must be set before Create is called. It creates every
 * frame view model, including the axial and perspective ones that IntializeBasics assigns to every
 * layout. Each layout view model gets its own property-changed listener from the injected factory
 * delegate. InitializeSynchronization runs on each one after IntializeBasics, so the axial and
 * perspective volumes are already assigned when it runs. For Galaxis layouts it also builds a
 * panorama volume with an attached inspector.
 */
using System;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.IntegrationTesting;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    public class Imaging3DLayoutViewModelFactory : IImaging3DLayoutViewModelFactory
    {
        private readonly ILoggerService _loggerService;
        private readonly Func<IPanoramaInspectorViewModel> _panoramaInspectorViewModelFactory;
        private readonly ISplineComputationFactory _splineComputationFactory;
        private readonly Func<INotifyPropertyChangedListener> _notifyPropertyChangedListenerFactory;

        public Imaging3DLayoutViewModelFactory(ILoggerService loggerService, Func<IPanoramaInspectorViewModel> panoramaInspectorViewModelFactory, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory, ISplineComputationFactory splineComputationFactory)
        {
            _splineComputationFactory = splineComputationFactory;
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            _panoramaInspectorViewModelFactory = panoramaInspectorViewModelFactory;
            _loggerService = loggerService;
        }

        /// <summary>
        /// Set through the property rather than the constructor, so Create checks it first.
        /// </summary>
        public IMediaFrameViewModelFactory ViewModelFactory { get; set; }

        public IImaging3DLayoutViewModel Create(IImaging3DLayout imaging3DLayout)
        {
            Assert.AssertNotNull(ViewModelFactory);

            // Each branch uses an `as` cast, so a layout whose Modus does not match its interface
            // reaches the creator as null.
            if (imaging3DLayout.Modus == Imaging3DLayoutModus.CephApPa)
            {
                return CreateCephApPaLayoutViewModel(imaging3DLayout as ICephLayout);
            }
            
            if (imaging3DLayout.Modus == Imaging3DLayoutModus.CephLateral)
            {
                return CreateCephLateralLayoutViewModel(imaging3DLayout as ICephLayout);
            }

            if (imaging3DLayout.Modus == Imaging3DLayoutModus.Galaxis)
            {
                return CreateGalaxisLayoutViewModel(imaging3DLayout as IGalaxisLayout);
            }

            if (imaging3DLayout.Modus == Imaging3DLayoutModus.Mpr)
            {
                return CreateMprLayoutViewModel(imaging3DLayout as IMprLayout); 
            }

            // Any other Modus value ends here. The message reports the layout's runtime type, not
            // the Modus value.
            throw new FenterixInvalidTypeException("No factory method specified for {0}".FormatString(imaging3DLayout.GetType()));
        }

        private ICephLayoutViewModel CreateCephApPaLayoutViewModel(ICephLayout cephLayout)
        {
            var viewModel = IntializeBasics(() =>
            {
                // CephVolume and SliceVolume are set in the object initializer, inside the
                // delegate, before IntializeBasics adds the axial and 3D volumes.
                return new CephFrontalLayoutViewModel(cephLayout, _loggerService, _notifyPropertyChangedListenerFactory.Invoke())
                    {
                    CephVolume = ViewModelFactory.CreateViewModel(cephLayout.CephVolume),
                    SliceVolume = ViewModelFactory.CreateViewModel(cephLayout.SliceVolume)
                    };
            }, cephLayout);

            // Runs after IntializeBasics, so the axial and perspective view models are already
            // set.
            viewModel.InitializeSynchronization();
            return viewModel; 
        }

        private ICephLayoutViewModel CreateCephLateralLayoutViewModel(ICephLayout cephLayout)
        {
            var viewModel = IntializeBasics(() =>
            {
                return new CephLateralLayoutViewModel(cephLayout, _loggerService, _notifyPropertyChangedListenerFactory.Invoke())
                {
                    CephVolume = ViewModelFactory.CreateViewModel(cephLayout.CephVolume),
                    SliceVolume = ViewModelFactory.CreateViewModel(cephLayout.SliceVolume)
                };
            }, cephLayout);

            viewModel.InitializeSynchronization();
            return viewModel;
        }

        private IGalaxisLayoutViewModel CreateGalaxisLayoutViewModel(IGalaxisLayout galaxisLayout)
        {
            var viewModel = IntializeBasics(() =>
            {
                // The TSA and LSA view models are cast to slice projections. If ViewModelFactory
                // returns another type, the cast throws.
                return new GalaxisLayoutViewModel(galaxisLayout, _notifyPropertyChangedListenerFactory.Invoke(), _loggerService, 
                                    _splineComputationFactory,
                                    (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(galaxisLayout.TsaVolume), 
                                    (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(galaxisLayout.LsaVolume),
                                    CreateInspectablePanoramaVolume(galaxisLayout));
            }, galaxisLayout);

            viewModel.InitializeSynchronization();
            return viewModel;
        }

        private IMprLayoutViewModel CreateMprLayoutViewModel(IMprLayout mprLayout)
        {
            var viewModel = IntializeBasics(() =>
            {
                return new MprLayoutViewModel(mprLayout, _notifyPropertyChangedListenerFactory.Invoke(), _loggerService,
                    (IMediaFrameViewModelVolSliceProjection) ViewModelFactory.CreateViewModel(mprLayout.CoronalSliceVolume),
                    (IMediaFrameViewModelVolSliceProjection)ViewModelFactory.CreateViewModel(mprLayout.SagittalSliceVolume));
            },mprLayout);

            viewModel.InitializeSynchronization();
            return viewModel;
        }

        /// <summary>
        /// createLayoutViewModel builds the specific layout. This method then fills in the members
        /// every layout shares. For example, a Mpr layout ends up with its axial frame, its 3D
        /// frame, and CurrentMediaFrame pointing at the axial frame.
        /// </summary>
        private TLayoutViewModel IntializeBasics<TLayoutViewModel, TImagingLayout>(Func<TLayoutViewModel> createLayoutViewModel, TImagingLayout layout) 
            where TLayoutViewModel : Imaging3DLayoutViewModel<TImagingLayout> 
            where TImagingLayout : class, IImaging3DLayout
        {
            var viewModel = createLayoutViewModel();
            // A hard cast, so the axial frame view model must implement
            // IMediaFrameViewModelVolSliceProjection.
            viewModel.AxialSliceVolume = (IMediaFrameViewModelVolSliceProjection) ViewModelFactory.CreateViewModel(layout.AxialSliceVolume);
            viewModel.Perspective3DVolume = ViewModelFactory.CreateViewModel(layout.Perspective3DVolume);
            // The axial slice is the initially selected frame.
            viewModel.CurrentMediaFrame = viewModel.AxialSliceVolume;
            return viewModel;
        }

        private IInspectableMediaFrameVolPanoramaViewModel CreateInspectablePanoramaVolume(IGalaxisLayout galaxisLayout)
        {
            // The inspector is set through the concrete InspectableMediaFrameVolPanoramaViewModel,
            // so the factory must return that class, or the cast throws.
            var panoramaVol = ViewModelFactory.CreateViewModel<IInspectableMediaFrameVolPanoramaViewModel>();
            
            panoramaVol.Model = galaxisLayout.PanoramaVolume;
            ((InspectableMediaFrameVolPanoramaViewModel)panoramaVol).PanoramaInspector = CreatePanoramaInspector(galaxisLayout.PanoramaInspector);

            return panoramaVol; 
        }

        private IPanoramaInspectorViewModel CreatePanoramaInspector(IMediaFrameVolPanoramaModel mediaFrameVolPanorama)
        {
            // A new inspector view model is made for each panorama volume. Its Model is the
            // layout's PanoramaInspector value, passed in as mediaFrameVolPanorama.
            var panoramaInspector = _panoramaInspectorViewModelFactory.InvokeIfNotNull();
            panoramaInspector.Model = mediaFrameVolPanorama;

            return panoramaInspector; 
        }
    }
}
