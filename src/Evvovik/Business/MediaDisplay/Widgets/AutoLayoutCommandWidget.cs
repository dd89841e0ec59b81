/*
 * Toggle command that flips AutoRequestLayout on a light-desk workspace and shows that flag as its
 * checked state. The widget accepts only LightDeskWorkspaceModel contexts. When the context
 * changes, it detaches its property listener from the old workspace and attaches it to the new
 * one. A change to AutoRequestLayout made elsewhere therefore also runs UpdateWidgetCommand.
 * Listeners come from the injected factory: one is made in the constructor, and each clone is
 * given a new one from the same factory.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.MediaDisplay.Widgets
{
    public class AutoLayoutCommandWidget : ToggleCommandWidgetModelBase<IMediaWorkspaceModel>
    {
        private readonly Func<INotifyPropertyChangedListener> _getNewPropertyChangedListener;

        private INotifyPropertyChangedListener _notifyPropertyChangedListener;


        public AutoLayoutCommandWidget(Func<INotifyPropertyChangedListener> getNewPropertyChangedListener, WidgetCategoryModel category) : base(SidexisWidgetIds.AutoLayout, category)
        {
            _getNewPropertyChangedListener = getNewPropertyChangedListener;
            _notifyPropertyChangedListener = _getNewPropertyChangedListener();
        }

        #region Overrides of CommandWidgetModelBase

        /// <summary>
        /// Shows unchecked when there is no context or the context is not a light-desk workspace.
        /// </summary>
        public override bool IsChecked => (Context as LightDeskWorkspaceModel)?.AutoRequestLayout ?? false;

        #endregion Overrides of CommandWidgetModelBase

        #region Overrides of WidgetCategoryModel+WidgetModelBase<IMediaWorkspaceModel>
        public override IWidgetModel<IMediaWorkspaceModel> Clone()
        {
            var instance = (AutoLayoutCommandWidget)base.Clone();
            // Replaces the listener field on the clone with a new listener from the factory.
            instance._notifyPropertyChangedListener = _getNewPropertyChangedListener();
            return instance;
        }
        #endregion Overrides of WidgetCategoryModel+WidgetModelBase<IMediaWorkspaceModel>
        #region Overrides of WidgetModelBase
        public override bool IsReadyForContext(IMediaWorkspaceModel context)
        {
            // Adds the light-desk type requirement on top of the base readiness check.
            return base.IsReadyForContext(context) && context is LightDeskWorkspaceModel;
        }

        public override IEnumerable<Type> AcceptableContextTypes => new[] { typeof(LightDeskWorkspaceModel) };
        #endregion Overrides of WidgetModelBase
        #region Overrides of WidgetModelBase<IMediaWorkspaceModel>
        protected override void ContextChanged(IMediaWorkspaceModel oldValue, IMediaWorkspaceModel newValue)
        {
            DetachEvents(oldValue);
            // A new context that is not an ILightDeskWorkspaceModel becomes null here, and
            // AttachEvents then returns without attaching.
            AttachEvents(newValue as ILightDeskWorkspaceModel);
        }
        #endregion Overrides of WidgetModelBase<IMediaWorkspaceModel>
        #region Overrides of CommandWidgetModelBase<IMediaWorkspaceModel>
        protected override bool CanExecuteCommand()
        {
            // Always enabled; ExecuteCommand itself ignores contexts of the wrong type.
            return true;
        }

        protected override void ExecuteCommand()
        {
            if(!(Context is LightDeskWorkspaceModel workspaceModel))
            {
                return;
            }

            // Inverts the flag, then asks the command state to refresh so IsChecked is read again.
            workspaceModel.AutoRequestLayout = !workspaceModel.AutoRequestLayout;
            UpdateWidgetCommand?.InvokeIfNotNull();
        }

        #endregion Overrides of CommandWidgetModelBase<IMediaWorkspaceModel>
        #region Methods

        private void AttachEvents(ILightDeskWorkspaceModel mediaWorkspaceModel)
        {
            if(mediaWorkspaceModel == null) { return; }
            // Watches AutoRequestLayout on the new workspace and refreshes the command whenever
            // that property changes.
            _notifyPropertyChangedListener.Attach(mediaWorkspaceModel, () => mediaWorkspaceModel.AutoRequestLayout, () => UpdateWidgetCommand?.InvokeIfNotNull());
        }

        private void DetachEvents(IMediaWorkspaceModel mediaWorkspaceModel)
        {
            // A null old context, as on the first assignment, has nothing to detach.
            mediaWorkspaceModel?.InvokeOnInstanceIfNotNull(i =>
            {
                _notifyPropertyChangedListener.Detach(i);
            });
        }

        #endregion Methods
    }
}
