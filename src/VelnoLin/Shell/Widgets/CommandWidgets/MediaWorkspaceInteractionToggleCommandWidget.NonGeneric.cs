/*
 * Base for toggle widgets that act on a media workspace and must refresh their command when the
 * workspace's interaction changes. On each context switch the listener is detached from the old
 * workspace and attached to the new one. It watches the Interaction property only when the
 * workspace also implements IInteractionHost. The constructor and Clone each take a listener from
 * the factory.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    public abstract class MediaWorkspaceInteractionToggleCommandWidget
        : ToggleCommandWidgetModelBase<IMediaWorkspaceModel>
    {
        private INotifyPropertyChangedListener notifyPropertyChangedListener;
        private readonly Func<INotifyPropertyChangedListener> getNewPropertyChangedListener;

        protected MediaWorkspaceInteractionToggleCommandWidget(
            Func<INotifyPropertyChangedListener> getNewPropertyChangedListener,
            string id,
            WidgetCategoryModel category)
            : base(id, category)
        {
            this.getNewPropertyChangedListener = getNewPropertyChangedListener;
            // The listener is created at construction so ContextChanged can use it on the first
            // context.
            notifyPropertyChangedListener = this.getNewPropertyChangedListener();
        }

        public override IWidgetModel<IMediaWorkspaceModel> Clone()
        {
            var clone = (MediaWorkspaceInteractionToggleCommandWidget)base.Clone();

            // The clone asks the factory for a listener instead of keeping the one it inherited
            // from this instance.
            clone.notifyPropertyChangedListener = getNewPropertyChangedListener.Invoke();

            return clone;
        }

        protected override void ContextChanged(IMediaWorkspaceModel oldValue, IMediaWorkspaceModel newValue)
        {
            // Detach runs first so the old workspace is dropped before the new one is watched;
            // DetachEvents skips a null old value.
            DetachEvents(oldValue);
            AttachEvents(newValue);
        }

        private void AttachEvents(INotifyPropertyChanged mediaWorkspaceModel)
        {
            var host = mediaWorkspaceModel as IInteractionHost;

            if (host != null)
            {
                // A workspace that is not an IInteractionHost gets no subscription, so this
                // listener then never refreshes the widget's command.
                notifyPropertyChangedListener.Attach<IInteraction>(mediaWorkspaceModel, () => host.Interaction, () => UpdateWidgetCommand.InvokeIfNotNull());
            }
        }

        private void DetachEvents(IMediaWorkspaceModel mediaWorkspaceModel)
        {
            mediaWorkspaceModel.InvokeOnInstanceIfNotNull(i => notifyPropertyChangedListener.Detach(i));
        }
    }
}
