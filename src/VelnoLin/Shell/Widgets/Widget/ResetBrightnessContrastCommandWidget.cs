/*
 * Resets the brightness and contrast of the workspace's current media frame to the default values
 * of their ranges. The command is available only when three things hold: the context, as an
 * interaction host, can toggle the brightness/contrast interaction; a current frame exists; and
 * either value differs from its default. One listener watches the workspace's CurrentMediaFrame
 * and the current frame's Brightness and Contrast. When the context or the frame changes, the
 * widget detaches from the old objects, attaches to the new ones and asks for its command state to
 * be re-evaluated.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.Interaction.Extensions;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Represents a command widget that provides the ability to reset the brightness and contrast adjustment of a medical image. 
    /// </summary>
    /// <remarks>
    /// This widget targets the <see cref="IMediaWorkspaceModel"/> and will update its availability based on the brightness and contrast of the current media frame as well as the context's registered interactions.
    /// </remarks>
    /// <seealso cref="CommandWidgetModelBase{TContext}"/>
    public class ResetBrightnessContrastCommandWidget : CommandWidgetModelBase<IMediaWorkspaceModel>
    {
        /// <summary>
        /// Kept so that each clone can get its own listener rather than sharing this instance's
        /// subscriptions.
        /// </summary>
        private readonly Func<INotifyPropertyChangedListener> _notifyPropertyChangedListenerFactory;
        private INotifyPropertyChangedListener _notifyPropertyChangedListener;
        /// <summary>
        /// Frame whose Brightness and Contrast subscriptions are currently held, so they can be
        /// detached later; null when there was no frame.
        /// </summary>
        private IMediaFrameModel _attachedMediaFrame;

        public ResetBrightnessContrastCommandWidget(WidgetCategoryModel category, Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory)
            : base(FenterixWidgetIds.ResetBrightnessContrast, category)
        {
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            _notifyPropertyChangedListener = notifyPropertyChangedListenerFactory();
        }

        /// <inheritdoc />
        public override IWidgetModel<IMediaWorkspaceModel> Clone()
        {
            var cloned = (ResetBrightnessContrastCommandWidget)base.Clone();
            // Replaces the clone's listener with a fresh one, so attachments made through the
            // clone are tracked apart from this instance's.
            cloned._notifyPropertyChangedListener = _notifyPropertyChangedListenerFactory();
            return cloned;
        }

        /// <inheritdoc />
        public override IEnumerable<Type> AcceptableContextTypes
        {
            get
            {
                // The context must also implement IInteractionHost, because CanExecuteCommand asks
                // it whether the brightness/contrast interaction can toggle.
                yield return typeof(IInteractionHost);
            }
        }

        
        /// <inheritdoc />
        protected override bool CanExecuteCommand()
        {
            // Can execute if the brightness/contrast interaction can toggle
            // -and- there is a current frame
            // -and- its values differ from the default values.
            return Context.InvokeIfTypeIs<IInteractionHost, bool>(interactionHost => interactionHost.CanToggle<BrightnessContrastAdjustmentInteraction>()) &&
                   IsAdjustableMediaFrame(Context.CurrentMediaFrame) == true &&
                   AreAdjustValuesChanged(Context.CurrentMediaFrame);
        }

        /// <inheritdoc />
        protected override void ExecuteCommand()
        {
            // After both values are set to their defaults, AreAdjustValuesChanged returns false,
            // so the command becomes unavailable until a value changes again.
            Context.CurrentMediaFrame.Brightness = Context.CurrentMediaFrame.BrightnessRange.DefaultValue;
            Context.CurrentMediaFrame.Contrast = Context.CurrentMediaFrame.ContrastRange.DefaultValue;
        }

        /// <inheritdoc />
        protected override void ContextChanged(IMediaWorkspaceModel oldValue, IMediaWorkspaceModel newValue)
        {
            // Detaches in this order: the old workspace, then the frame recorded at attachment,
            // then the old workspace's current frame, which may be a different object. A null old
            // context is skipped.
            oldValue.InvokeOnInstanceIfNotNull(mediaWorkspaceModel => _notifyPropertyChangedListener.Detach(mediaWorkspaceModel));
            DetachEvent(_attachedMediaFrame);
            DetachEvent(oldValue
                .GetValueOrDefault(mediaWorkspaceModel => mediaWorkspaceModel.CurrentMediaFrame));

            // A null new context or frame passes null here, which clears _attachedMediaFrame and
            // attaches nothing.
            AttachEvents(newValue
                .GetValueOrDefault(mediaWorkspaceModel => mediaWorkspaceModel.CurrentMediaFrame));

            // Rewires the frame subscriptions whenever the new workspace switches its current
            // frame.
            newValue.InvokeOnInstanceIfNotNull(mediaWorkspaceModel => _notifyPropertyChangedListener.Attach(
                mediaWorkspaceModel, () => mediaWorkspaceModel.CurrentMediaFrame, () => OnCurrentMediaFrameChanged(mediaWorkspaceModel)));
        }

        private void OnCurrentMediaFrameChanged(IMediaWorkspaceModel mediaWorkspaceModel)
        {
            // Moves the subscriptions from the previous frame to the new one. It then refreshes
            // the command state, since availability depends on which frame is current.
            DetachEvent(_attachedMediaFrame);
            AttachEvents(mediaWorkspaceModel.CurrentMediaFrame);
            NotifyRaiseCanExeuteChanged();
        }

        private void AttachEvents(IMediaFrameModel mediaFrameModel)
        {
            _attachedMediaFrame = mediaFrameModel;
            if (IsAdjustableMediaFrame(mediaFrameModel))
            {
                _notifyPropertyChangedListener.Attach(mediaFrameModel, () => mediaFrameModel.Brightness, NotifyRaiseCanExeuteChanged);
                _notifyPropertyChangedListener.Attach(mediaFrameModel, () => mediaFrameModel.Contrast, NotifyRaiseCanExeuteChanged);
            }
        }

        private void DetachEvent(IMediaFrameModel mediaFrameModel)
        {
            mediaFrameModel.InvokeOnInstanceIfNotNull(mediaFrame => _notifyPropertyChangedListener.Detach(mediaFrame));
        }
        
        private void NotifyRaiseCanExeuteChanged()
        {
            // Does nothing while UpdateWidgetCommand is null.
            UpdateWidgetCommand.InvokeIfNotNull();
        }

        private bool IsAdjustableMediaFrame(IMediaFrameModel mediaFrameModel)
        {
            return mediaFrameModel != null;
        }

        private bool AreAdjustValuesChanged(IMediaFrameModel mediaFrameModel)
        {
            // Either value alone is enough. For example, brightness at its default with contrast
            // off its default gives true.
            if (mediaFrameModel.Brightness.AlmostEqual(mediaFrameModel.BrightnessRange.DefaultValue) == false ||
                mediaFrameModel.Contrast.AlmostEqual(mediaFrameModel.ContrastRange.DefaultValue) == false)
                return true;
            
            return false;
        }
    }
}
