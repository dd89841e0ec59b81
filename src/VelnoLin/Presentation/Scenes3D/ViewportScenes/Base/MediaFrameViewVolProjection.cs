/*
 * Base view for volume projections that accepts its volume either directly or through a loading
 * task, and keeps a 2D visualization window in step with the volume's grayscale adjustment.
 * Setting VolumeLoader clears Volume and, once the task succeeds, hands its result to Volume on
 * the UI thread. Setting Volume re-subscribes a property-changed listener that pushes
 * EffectiveGrayscaleAdjustment to a VisuManager2D. Switching into or out of a GrayscaleInteraction
 * re-applies the window with the editing flag on or off, and Dispose detaches the listener.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Scenes3D.VisuManager;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes.Base
{
    /// <summary>
    /// Abstract base class for views that display the volume (i.e. axial volume, coronal projection, sagittal projection).
    /// </summary>
    public abstract class MediaFrameViewVolProjection : MediaFrameViewBase
    {
        #region Properties

        public static readonly DependencyProperty VolumeLoaderProperty;
        public static readonly DependencyProperty VolumeProperty;

        public IVolumeModelAdapter Volume
        {
            get { return (IVolumeModelAdapter)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        public static readonly DependencyProperty IsVolumeLoadingProperty;
        public bool IsVolumeLoading
        {
            get { return (bool)GetValue(IsVolumeLoadingProperty); }
            set { SetValue(IsVolumeLoadingProperty, value); }
        }

        public Task<IVolumeModelAdapter> VolumeLoader
        {
            get { return (Task<IVolumeModelAdapter>)GetValue(VolumeLoaderProperty); }
            set { SetValue(VolumeLoaderProperty, value); }
        }

        #endregion

        /// <summary>
        /// Holds the subscription to the current volume's EffectiveGrayscaleAdjustment; it is
        /// emptied when a non-null volume is replaced and on dispose.
        /// </summary>
        private readonly NotifyPropertyChangedListener _listener;
        private bool _isDisposed;

        protected MediaFrameViewVolProjection()
        {
            _listener = new NotifyPropertyChangedListener();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls detach and call the base only once.
            if (!_isDisposed)
            {
                _listener.DetachAll();
                _isDisposed = true;

                base.Dispose(disposing);
            }
        }

        static MediaFrameViewVolProjection()
        {
            // register DependencyProperties
            VolumeProperty = DependencyPropertyUtil.Register<IVolumeModelAdapter, MediaFrameViewVolProjection>(
                e => e.Volume,
                OnVolumeChanged);

            // The callback fires only when the Task reference changes; a loader that completes later
            // hands its volume over itself (OnVolumeLoaderChangedInternal).
            VolumeLoaderProperty = DependencyProperty.Register("VolumeLoader", typeof(Task<IVolumeModelAdapter>), typeof(MediaFrameViewVolProjection),
                new PropertyMetadata(null, OnVolumeLoaderChangedInternal));

            // Defaults to true.
            IsVolumeLoadingProperty = DependencyProperty.Register("IsVolumeLoading", typeof(bool), typeof(MediaFrameViewVolProjection), new PropertyMetadata(true));
        }

        private static ILogger StaticLogger = LoggerService.GetInstance().GetLogger(typeof(MediaFrameViewVolProjection));
        /// <summary>
        /// Runs only when the VolumeLoader reference itself changes, not when a task completes.
        /// </summary>
        private static void OnVolumeLoaderChangedInternal(object d, DependencyPropertyChangedEventArgs e)
        {
            var me = (MediaFrameViewVolProjection)d;

            // A running, faulted or canceled task clears Volume; the continuation below fires only
            // on success, so a faulted or canceled loader leaves Volume null.
            if (me.VolumeLoader == null || me.VolumeLoader.Status != TaskStatus.RanToCompletion)
            {
                me.Volume = null;
                // A pending load hands its volume over on the UI thread once it has completed, if it is
                // still the view's loader then.
                me.VolumeLoader?.ContinueWith(t => me.Dispatcher.BeginInvoke(new Action(() => { if (t == me.VolumeLoader) me.Volume = t.Result; })), TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            else
            {
                StaticLogger.Debug(string.Format("me.VolumeLoader: {0}",me.VolumeLoader));
                // The task has already run to completion, so Result returns immediately and Volume
                // is set synchronously.
                me.Volume = me.VolumeLoader.Result;
            }
        }

        private static void OnVolumeChanged(object me, object oldVolumeModelAdapter, object newVolumeModelAdapter)
        {
            var myMe = (MediaFrameViewVolProjection)me;
            // Drops the subscription to the previous volume's adjustment before a new one is
            // attached.
            if (oldVolumeModelAdapter != null)
            {
                myMe._listener.DetachAll();
            }
            if (newVolumeModelAdapter != null)
            {
                // The subscription is made only when the VisuManager is a VisuManager2D; with any
                // other manager the view does not track later grayscale changes.
                var visuManager = myMe.VisuManager as VisuManager2D;
                if (visuManager != null)
                {
                    // The callback reads myMe.Volume when it fires rather than the adapter passed
                    // in, and sets the editing flag from the interaction current at that moment.
                    myMe._listener.Attach<IVolumeModel, GrayscaleAdjustment>(((IDataAdapter<IVolumeModel>)myMe.Volume).Data,
                        i => i.EffectiveGrayscaleAdjustment,
                        () =>
                        {
                            if (visuManager != null)
                                visuManager.SetWindow(((IDataAdapter<IVolumeModel>)myMe.Volume).Data.EffectiveGrayscaleAdjustment,
                                    myMe.Interaction is GrayscaleInteraction);
                        });
                }
            }
        }

        /// <summary>
        /// Applies the current adjustment once to the 2D window; Volume must be non-null and its
        /// adapter must implement IDataAdapter of IVolumeModel, or the cast or the Data access
        /// throws.
        /// </summary>
        internal void SetInitialLut()
        {
            var visuManager = VisuManager as VisuManager2D;
            if (visuManager == null) return;

            visuManager.SetWindow(((IDataAdapter<IVolumeModel>)Volume).Data.EffectiveGrayscaleAdjustment, Interaction is GrayscaleInteraction);
        }

        /// <summary>
        /// The base handling runs first, then the window is re-applied for the grayscale
        /// transition.
        /// </summary>
        internal override void HandleInteraction(IInteraction oldValue, IInteraction newValue)
        {
            base.HandleInteraction(oldValue, newValue);

            var visuManager = VisuManager as VisuManager2D;
            // Leaving grayscale editing is handled before entering it, so when both old and new
            // are GrayscaleInteraction the window is set twice and ends with the editing flag
            // true.
            if (oldValue is GrayscaleInteraction)
            {
                if (visuManager != null && Volume != null)
                {
                    // returned from grayscale editing
                    visuManager.SetWindow(((IDataAdapter<IVolumeModel>)Volume).Data.EffectiveGrayscaleAdjustment, false);
                }
            }

            if (newValue is GrayscaleInteraction)
            {
                // Without a VisuManager2D there is no window to update.
                if (visuManager == null) return;
                if (Volume != null)
                {
                    // entering grayscale editing
                    visuManager.SetWindow(((IDataAdapter<IVolumeModel>)Volume).Data.EffectiveGrayscaleAdjustment, true);
                }
            }
        }
    }
}
