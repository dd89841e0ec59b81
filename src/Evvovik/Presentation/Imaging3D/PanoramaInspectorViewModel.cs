/*
 * Extends the volume panorama frame view model with two notifying properties: a visibility flag
 * and a bounding thickness. Visibility starts as Visible. The thickness is not pushed in by
 * callers here. The model listener supplied by the base class copies it from the model's
 * DefaultPanoramaRegion.Thickness whenever that region changes.
 */
using System;
using System.Windows;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D
{
    /// <summary>
    /// Class to hold logic and data for containing the panorama inspector.
    /// </summary>
    public class PanoramaInspectorViewModel : MediaFrameVolPanoramaViewModel, IPanoramaInspectorViewModel
    {
        private Visibility _visibility;

        private double _boundingThickness;

        public PanoramaInspectorViewModel(MediaFrameViewModelBaseDIArgs diArgs)
            : base(diArgs)
        {
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Gets/sets visibility of panorama inspector.
        /// </summary>
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                CompareSetRaiseProperty(ref _visibility, value, () => Visibility);
            }
        }

        /// <summary>
        /// Gets/sets bounding thickness of the panorama inspector.
        /// </summary>
        public double BoundingThickness
        {
            get { return _boundingThickness; }
            set
            {
                CompareSetRaiseProperty(ref _boundingThickness, value, () => BoundingThickness);
            }
        }

        /// <summary>
        /// Calling the base first keeps its own model subscriptions in place. The extra attachment
        /// keeps the thickness in step with the region, so a region whose Thickness is 10 yields
        /// BoundingThickness 10 and a change notification.
        /// </summary>
        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);

            listener.Attach(Model, m => m.DefaultPanoramaRegion, () =>
            {
                BoundingThickness = Model.DefaultPanoramaRegion.Thickness;
            });
        }
    }
}
