/*
 * Backs a button widget that switches the current media frame's view type, with a command, a
 * context menu and an icon. The command and the menu items both act only when the model, or the
 * workspace in its Context, has the right type. A listener on the model's ShowSelectableFrameTypes
 * opens the menu through IsChangingViewMenuOpen. Setting that property calls UpdateWidgetCommand,
 * which raises the Icon change. The listener is attached in the constructor and detached in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Business.MediaDisplay.Contracts.Widgets;
using Evvovik.Presentation.MediaDisplay.Contracts.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

namespace Evvovik.Presentation.MediaDisplay.Widgets
{
    /// <summary>
    /// View model for the <see cref="ChangeMediaFrameTypeWidgetViewModel"/>
    /// </summary>
    public class ChangeMediaFrameTypeWidgetViewModel : CommandWidgetViewModel<IMediaWorkspaceModel>, IChangeMediaFrameTypeWidgetViewModel
    {
        /// <summary>
        /// Set only by ShowContextMenu, which mirrors the model's ShowSelectableFrameTypes flag.
        /// </summary>
        private bool _isChangingViewMenuOpen;
        
        /// <summary>
        /// Kept so Dispose can detach the handler that the constructor attached to the model.
        /// </summary>
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeMediaFrameTypeWidgetViewModel"/> class.
        /// </summary>
        /// <param name="notifyPropertyChangedListener">The <see cref="INotifyPropertyChangedListener"/> used to listen to notify property changes</param>
        /// <param name="widgetModel">The <see cref="IChangeMediaFrameTypeWidgetModel"/>.</param>
        /// <param name="visualizationInfo">The widget visualisation information.</param>
        /// <param name="changeViewContextMenuHelper">The <see cref="ChangeViewContextMenuHelper"/>.</param>
        public ChangeMediaFrameTypeWidgetViewModel(INotifyPropertyChangedListener notifyPropertyChangedListener, IChangeMediaFrameTypeWidgetModel widgetModel, CommandWidgetVisualizationInfo visualizationInfo, ChangeViewContextMenuHelper changeViewContextMenuHelper)
            : base(widgetModel, visualizationInfo)
        {
            // Assigned before AttachEvents so that AttachEvents can use the listener.
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            // Execute and CanExecute both go through the widget model, so the command only acts
            // when Model implements IChangeMediaFrameTypeWidgetModel.
            ChangeMediaViewCommand = new FenterixUICommand<MFType>(
                p => Model.InvokeIfTypeIs<IChangeMediaFrameTypeWidgetModel>(i => i.ChangeMediaView(p)),
                p => Model.InvokeIfTypeIs<IChangeMediaFrameTypeWidgetModel, bool>(i => i.CanChangeView(p)));

            // From here on, a change to ShowSelectableFrameTypes on the model runs ShowContextMenu
            // until Dispose detaches it.
            AttachEvents();

            // The workspace is looked up again on every call rather than captured once, so the
            // menu items act on whatever Context the model holds at click time.
            Func<IDynamicMediaWorkspaceBase> getWorkspace = () =>
            {
                // Yields null when the model is not the change-type model or its Context is not a
                // dynamic workspace; both menu callbacks treat null as "do nothing".
                var changeModel = Model as IChangeMediaFrameTypeWidgetModel;
                return changeModel != null ? changeModel.Context as IDynamicMediaWorkspaceBase : null;
            };
            // The first callback runs when an item is chosen and the second decides whether the
            // item is enabled; each receives the item's logical frame type.
            ContextMenuItems = changeViewContextMenuHelper.CreateItems(
                logicalType =>
                {
                    var workspace = getWorkspace();
                    if (workspace != null)
                    {
                        // Replaces the workspace's current frame with the same frame shown as the
                        // chosen logical type.
                        workspace.ChangeMediaFrame(workspace.CurrentMediaFrame, logicalType);
                    }
                },
                logicalType =>
                {
                    var workspace = getWorkspace();
                    // The item is disabled when there is no workspace, and otherwise when the
                    // workspace refuses that type for its current frame.
                    return workspace != null && workspace.CanChangeMediaFrame(workspace.CurrentMediaFrame, logicalType);
                });
        }


        /// <inheritdoc/>
        public override string Icon
        {
            get
            {
                // Maps the model's current change type to an icon URI, with string.Empty as the
                // fallback value when the model is not the change-type model.
                return (Model as IChangeMediaFrameTypeWidgetModel).GetValueOrDefault(i => i.CurrentMediaFrameChangeType.ToIconUri(), string.Empty);
            }
        }


        /// <inheritdoc />
        public IEnumerable<ContextMenuItem> ContextMenuItems { get; private set; }

        /// <inheritdoc/>
        public bool IsChangingViewMenuOpen
        {
            get
            {
                return _isChangingViewMenuOpen;
            }

            private set
            {
                // On a real change this raises the property notification and then calls
                // UpdateWidgetCommand, which refreshes the command and the Icon.
                CompareSetRaiseProperty(ref _isChangingViewMenuOpen, value, () => IsChangingViewMenuOpen, UpdateWidgetCommand);
            }
        }

        /// <inheritdoc />
        public ICommand ChangeMediaViewCommand { get; private set; }

        /// <inheritdoc/>
        protected override void UpdateWidgetCommand()
        {
            base.UpdateWidgetCommand();
            // The icon depends on the model's current change type, so it is re-raised whenever the
            // widget command is updated.
            RaisePropertyChanged(() => Icon);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            // Runs after the base disposal and removes the ShowSelectableFrameTypes subscription
            // made in the constructor.
            DetachEvents();
        }

        /// <summary>
        /// Attaches the event handler
        /// </summary>
        private void AttachEvents()
        {
            //ReSharper disable once PossibleNullReferenceException
            _notifyPropertyChangedListener.Attach(Model as IChangeMediaFrameTypeWidgetModel, i => i.ShowSelectableFrameTypes, ShowContextMenu);
        }

        /// <summary>
        /// Detaches the event handler.
        /// </summary>
        private void DetachEvents()
        {
            _notifyPropertyChangedListener.Detach(Model as IChangeMediaFrameTypeWidgetModel);
        }

        /// <summary>
        /// Shows the context-menu.
        /// </summary>
        private void ShowContextMenu()
        {
            // The menu's open state copies the model flag, so clearing ShowSelectableFrameTypes on
            // the model also closes the menu.
            IsChangingViewMenuOpen = Model.InvokeIfTypeIs<IChangeMediaFrameTypeWidgetModel, bool>(i => i.ShowSelectableFrameTypes);
        }
    }
}
