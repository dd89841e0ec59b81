/*
 * Adds a panorama inspector to the volume panorama frame view model. When the model is a volume
 * panorama model, listeners copy its zoom, panning, width and height into the inspector each time
 * they change. Assigning the inspector takes its bounding thickness from the focus point's ROI. A
 * command toggles the inspector's visibility, and IsInspectorVisible reads and writes that same
 * Visibility, so the inspector must be assigned before either is used.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D
{
    public class InspectableMediaFrameVolPanoramaViewModel : MediaFrameVolPanoramaViewModel, IInspectableMediaFrameVolPanoramaViewModel
    {
        private IPanoramaInspectorViewModel _panoramaInspector;

        public InspectableMediaFrameVolPanoramaViewModel(MediaFrameViewModelBaseDIArgs diArgs)
            : base(diArgs)
        {
            // The can-execute check always returns true, so the toggle command is never disabled.
            ToggleInspectionWindowCommand = new FenterixUICommand(ToggleInspectionWindow, () => true);
        }

        public IFenterixUICommand ToggleInspectionWindowCommand { get; }

        public bool IsInspectorVisible
        {
            get
            {
                return PanoramaInspector.Visibility == Visibility.Visible;
            }
            set
            {
                // false maps to Collapsed rather than Hidden, so the hidden inspector takes no
                // layout space; the getter treats any value other than Visible as not visible.
                PanoramaInspector.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                RaisePropertyChanged(() => IsInspectorVisible);
            }
        }

        public IPanoramaInspectorViewModel PanoramaInspector
        {
            get
            {
                return _panoramaInspector;
            }
            set
            {
                // SyncPanoramaProperties is passed along with the new value to the compare-and-set
                // helper, which also raises the change notification for PanoramaInspector.
                CompareSetRaiseProperty(ref _panoramaInspector, value, SyncPanoramaProperties, () => PanoramaInspector);
            }
        }

        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);
            // Listeners are attached only when Model is an IMediaFrameVolPanoramaModel. Each one
            // copies a single model value straight into the inspector, which must already be set
            // when the listener fires.
            Model.InvokeIfTypeIs<IMediaFrameVolPanoramaModel>(i =>
            {
                listener.Attach(i, (IMediaFrameVolPanoramaModel x) => x.Zoom, () =>
                {
                    PanoramaInspector.Zoom = i.Zoom;
                });

                listener.Attach(i, (IMediaFrameVolPanoramaModel x) => x.Panning, () =>
                {
                    PanoramaInspector.Panning = i.Panning;
                });

                listener.Attach(i, (IMediaFrameVolPanoramaModel x) => x.Width, () =>
                {
                    PanoramaInspector.Width = i.Width;
                });

                listener.Attach(i, (IMediaFrameVolPanoramaModel x) => x.Height, () =>
                {
                    PanoramaInspector.Height = i.Height;
                });
            });
        }

        private void ToggleInspectionWindow()
        {
            // Flips Visibility directly: Visible becomes Collapsed and anything else becomes
            // Visible. Because this bypasses IsInspectorVisible, its setter's change notification
            // is not raised from here.
            PanoramaInspector.Visibility = IsInspectorVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SyncPanoramaProperties()
        {
            // The cast through object is checked at run time and throws InvalidCastException when
            // FocusPoint is not an ISplineRoiFocusPoint. The null guard on the inspector skips the
            // copy when no inspector is assigned.
            PanoramaInspector.InvokeOnInstanceIfNotNull(inspector => inspector.BoundingThickness = ((ISplineRoiFocusPoint)(object)FocusPoint).Roi.Thickness);
        }
    }
}
