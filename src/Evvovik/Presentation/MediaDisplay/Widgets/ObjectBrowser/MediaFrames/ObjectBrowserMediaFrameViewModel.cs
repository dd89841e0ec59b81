/*
 * Presents one media frame in the object browser: its title, its selection state, gamma,
 * brightness and contrast with their ranges, and lists of annotation, view filter and data filter
 * view models. The model's PropertyChanged events arrive through a weak handler, are queued on the
 * UI dispatcher, and are routed by Refresh, which either re-raises the matching property or
 * rebuilds a list. Subclasses override Refresh to add their own notifications after the base
 * handling. Setting IsSelected to true makes this frame the workspace's current frame.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Annotations;
using Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    public class ObjectBrowserMediaFrameViewModel : ViewModelBase
    {
        private readonly IMediaFrameModel                                           _mediaFrameModel;
        private readonly IMediaWorkspaceModel                                       _currentMediaWorkspace;
        private readonly IUIDispatcherContext                                       _uiDispatcher;
        private readonly AnnotationViewModelFactory                                 _annotationViewModelFactory;
        private readonly FilterViewModelFactory                                     _filterViewModelFactory;
        /// <summary>
        /// The collections are kept as fields and cleared and refilled in place, so views bound to
        /// them see changes through collection notifications rather than receiving new instances.
        /// </summary>
        private readonly ObservableCollection<AnnotationViewModel>                  _annotations    = new ObservableCollection<AnnotationViewModel>();

        private readonly ObservableCollection<ViewFilterViewModel>            _viewFilters   = new ObservableCollection<ViewFilterViewModel>();
        private readonly ObservableCollection<DataFilterViewModel>            _dataFilters   = new ObservableCollection<DataFilterViewModel>();

        private bool _isSelected;

        public ObjectBrowserMediaFrameViewModel(IMediaFrameModel mediaFrameModel, IMediaWorkspaceModel currentMediaWorkspace, IUIDispatcherContext uiDispatcher)
        {
            _mediaFrameModel             = mediaFrameModel;
            _currentMediaWorkspace       = currentMediaWorkspace;
            _uiDispatcher                = uiDispatcher;
            // Selection is taken from the workspace once here; afterwards only the IsSelected
            // setter changes it.
            _isSelected                  = _currentMediaWorkspace.CurrentMediaFrame == mediaFrameModel;

            _annotationViewModelFactory = new AnnotationViewModelFactory(_mediaFrameModel);
            _filterViewModelFactory     = new FilterViewModelFactory(_mediaFrameModel);

            // The weak subscription keeps the model's event from holding this view model alive.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(mediaFrameModel, "PropertyChanged", HandlePropertyChanged);
            // Both lists are filled before the constructor returns, so the view has data without
            // waiting for a model event.
            RefreshAnnotations();
            RefreshFilters();
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Refresh is queued onto the UI thread whichever thread raised the event, because it
            // raises property notifications and modifies the bound collections.
            _uiDispatcher.BeginInvoke(() => Refresh(args.PropertyName));
        }

        public string Name
        {
            get
            {
                return _mediaFrameModel.GetTitle();
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                // Only true selects: setting false updates the flag and notifies, but leaves the
                // workspace's current frame unchanged.
                if (_isSelected)
                {
                    DoSelect();
                }
            }
        }

        public IEnumerable<AnnotationViewModel> Annotations
        {
            get
            {
                return _annotations;
            }
        }

        public IEnumerable<ViewFilterViewModel> ViewFilters
        {
            get
            {
                return _viewFilters;
            }
        }

        public IEnumerable<DataFilterViewModel> DataFilters
        {
            get
            {
                return _dataFilters;
            }
        }

        public double Gamma
        {
            get
            {
                return _mediaFrameModel.Gamma;
            }
            set
            {
                // The setter raises nothing itself; the view hears of the new value only when the
                // model raises PropertyChanged for "Gamma" and Refresh passes it on, and
                // Brightness and Contrast work the same way.
                _mediaFrameModel.Gamma = value;
            }
        }

        /// <summary>
        /// Ranges are read from the model on each access and re-announced when the model reports
        /// the matching Range property.
        /// </summary>
        public RangeWithDefault<double> GammaRange
        {
            get
            {
                return _mediaFrameModel.GammaRange;
            }
        }

        public double Brightness
        {
            get
            {
                return _mediaFrameModel.Brightness;
            }
            set
            {
                _mediaFrameModel.Brightness = value;
            }
        }

        public RangeWithDefault<double> BrightnessRange
        {
            get
            {
                return _mediaFrameModel.BrightnessRange;
            }
        }

        public double Contrast
        {
            get
            {
                return _mediaFrameModel.Contrast;
            }
            set
            {
                _mediaFrameModel.Contrast = value;
            }
        }

        public RangeWithDefault<double> ContrastRange
        {
            get
            {
                return _mediaFrameModel.ContrastRange;
            }
        }

        protected virtual void Refresh(string propertyName)
        {
            // Names are compared exactly; an unrecognised or null name changes nothing here,
            // though subclasses still raise their extra properties after this returns.
            if (propertyName == "Gamma")
            {
                RaisePropertyChanged(() => Gamma);
                return;
            }
            if (propertyName == "GammaRange")
            {
                RaisePropertyChanged(() => GammaRange);
                return;
            }
            if (propertyName == "Brightness")
            {
                RaisePropertyChanged(() => Brightness);
                return;
            }
            if (propertyName == "BrightnessRange")
            {
                RaisePropertyChanged(() => BrightnessRange);
                return;
            }
            if (propertyName == "Contrast")
            {
                RaisePropertyChanged(() => Contrast);
                return;
            }
            if (propertyName == "ContrastRange")
            {
                RaisePropertyChanged(() => ContrastRange);
                return;
            }
            if (propertyName == "Annotations")
            {
                RefreshAnnotations();
                return;
            }
            if (propertyName == "Filters")
            {
                RefreshFilters();
            }
        }

        private void RefreshAnnotations()
        {
            // Annotation view models are rebuilt from scratch on each call, and earlier instances
            // are dropped.
            _annotations.Clear();

            // Only annotations the factory supports are kept, and reference measurements go first;
            // OrderBy is stable, so [A, R1, B, R2] becomes [R1, R2, A, B] with each group's order
            // kept.
            _mediaFrameModel.Annotations
                .Where(it => _annotationViewModelFactory.CanCreateViewModelFor(it))
                .Select(it => new {Order = it is IReferenceMeasurementModel ? 0 : 1, ViewModel = _annotationViewModelFactory.ToAnnotationViewModel(it)})
                .OrderBy(it => it.Order)
                .Select(it => it.ViewModel)
                .ForEach(_annotations.Add);
        }

        private void RefreshFilters()
        {
            _viewFilters.Clear();

            // One view filter view model is made per model filter, in the model's order.
            _mediaFrameModel.Filters
                .Select(_filterViewModelFactory.ToFilterViewModel)
                .ForEach(_viewFilters.Add);

            _dataFilters.Clear();
            // At most one data filter is listed, and only for raster image frames whose filter is
            // set and is not the identity source; other frames leave the list empty.
            if (_mediaFrameModel is VelnoLin.Business.MediaManagement.Contracts.MediaFrame.IMediaFrameRasterImageModel)
            {
                var mediaFrameRasterImageModel = _mediaFrameModel as VelnoLin.Business.MediaManagement.Contracts.MediaFrame.IMediaFrameRasterImageModel;
                if (mediaFrameRasterImageModel.DataFilter != null 
                    && !(mediaFrameRasterImageModel.DataFilter is VelnoLin.Business.MediaManagement.Filters.IdentityFilterPlugin.IdentityRasterImageSource))
                {
                    _dataFilters.Add(new DataFilterViewModel(mediaFrameRasterImageModel.DataFilter));
                }
            }
        }


        private void DoSelect()
        {
            _currentMediaWorkspace.CurrentMediaFrame = _mediaFrameModel;
        }
    }
}
