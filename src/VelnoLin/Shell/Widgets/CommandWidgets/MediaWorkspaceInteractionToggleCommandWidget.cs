/*
 * Toggles interaction type T on an IInteractionHost context and reports whether T is the active
 * interaction. While a host is the context, a property-change listener watches its Interaction
 * property and calls UpdateWidgetCommand on each change, so the view can refresh IsChecked. On a
 * context switch, the old host is detached before the new one is attached, so only one host is
 * watched at a time. The listener factory is kept so that each clone gets a listener of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction.Extensions;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets;

public abstract class MediaWorkspaceInteractionToggleCommandWidget<T> : ToggleCommandWidgetModelBase<IInteractionHost> where T : class, IInteraction, new()
{
    #region [ Fields ]

    private INotifyPropertyChangedListener _notifyPropertyChangedListener;
    /// <summary>
    /// Factory used once in the constructor and again in Clone, so the original and its clone never
    /// use the same listener.
    /// </summary>
    private readonly Func<INotifyPropertyChangedListener> _getNewPropertyChangedListener;

		#endregion

		#region [ CTor ]

    protected MediaWorkspaceInteractionToggleCommandWidget(Func<INotifyPropertyChangedListener> getNewPropertyChangedListener, string id, WidgetCategoryModel category)
        : base(id, category)
    {
        _getNewPropertyChangedListener = getNewPropertyChangedListener;
        _notifyPropertyChangedListener = _getNewPropertyChangedListener.Invoke();
    }

    #endregion

    #region [ Methods ]

    protected override bool CanExecuteCommand()
    {
        // Runs only after the base readiness check, so Context is a non-null IInteractionHost
        // here.
        return Context.CanToggle<T>();
    }

    protected override void ExecuteCommand()
    {
        Context.Toggle<T>();
        // Invoked right after toggling, so the view re-reads IsChecked and CanExcecute without
        // waiting for the Interaction change notification.
        UpdateWidgetCommand.InvokeIfNotNull();
    }

    /// <summary>
    /// True when the host's current interaction is set to T.
    /// </summary>
    public override bool IsChecked => Context.IsSetTo<T>();

    public override IEnumerable<Type> AcceptableContextTypes => new[] { typeof(IInteractionHost) };

    public override IWidgetModel<IInteractionHost> Clone()
    {
        var clone = (MediaWorkspaceInteractionToggleCommandWidget<T>)base.Clone();
        // Replaces the clone's listener with a new one from the factory.
        clone._notifyPropertyChangedListener = _getNewPropertyChangedListener.Invoke();
        return clone;
    }

    protected override void ContextChanged(IInteractionHost oldValue, IInteractionHost newValue)
    {
        // Called even when oldValue is null; DetachEvents routes the call through
        // InvokeOnInstanceIfNotNull.
        DetachEvents(oldValue);

        if(newValue is not null)
            AttachEvents(newValue);
    }

    private void AttachEvents(IInteractionHost mediaWorkspaceModel)
    {
        if (mediaWorkspaceModel is null)
            return;

        // Observes only the Interaction property of this host; every change there runs
        // OnInteractionChanged.
        _notifyPropertyChangedListener.Attach(mediaWorkspaceModel, () => mediaWorkspaceModel.Interaction, OnInteractionChanged);

        return;

        void OnInteractionChanged()
        {
            UpdateWidgetCommand.InvokeIfNotNull();
        }
    }

    private void DetachEvents(IInteractionHost mediaWorkspaceModel)
    {
        mediaWorkspaceModel.InvokeOnInstanceIfNotNull(interactionHost => _notifyPropertyChangedListener.Detach(interactionHost));
    }

    #endregion
}
